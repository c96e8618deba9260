// Stand-in for the Grasshopper host: data paths, structures and trees; only what Cyclops calls.
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Data;
using Grasshopper.Kernel.Types;

namespace Grasshopper.Kernel.Data
{
    public class GH_Path
    {
        private readonly int[] _indices;

        public GH_Path(params int[] indices)
        {
            _indices = (int[])indices.Clone();
        }

        public GH_Path AppendElement(int element) => new GH_Path(_indices.Concat(new[] { element }).ToArray());

        public override bool Equals(object obj) => obj is GH_Path other && _indices.SequenceEqual(other._indices);

        public override int GetHashCode() => _indices.Aggregate(17, (hash, i) => hash * 31 + i);

        public override string ToString() => "{" + string.Join(";", _indices) + "}";
    }

    public interface IGH_Structure
    {
        IList<GH_Path> Paths { get; }
        int DataCount { get; }
        bool IsEmpty { get; }
        IList get_Branch(GH_Path path);
        IEnumerable<IGH_Goo> AllData(bool skipNulls);
        void Clear();
    }

    public interface IGH_DataTree
    {
        void MergeWithParameter(IGH_Param param);
    }

    // Branches in the order their paths were first used.
    public class GH_Structure<T> : IGH_Structure, IEnumerable<T> where T : IGH_Goo
    {
        /// <summary>
        /// Paths stay in the order they were first used, unlike Grasshopper's GH_Structure, which
        /// keeps its branches sorted by path.
        /// </summary>
        private readonly List<GH_Path> _paths = new List<GH_Path>();
        private readonly List<List<T>> _branches = new List<List<T>>();

        public IList<GH_Path> Paths => _paths.AsReadOnly();
        public int DataCount => _branches.Sum(b => b.Count);
        public bool IsEmpty => DataCount == 0;

        public List<T> EnsurePath(GH_Path path)
        {
            var index = _paths.IndexOf(path);
            if (index >= 0) return _branches[index];
            _paths.Add(path);
            _branches.Add(new List<T>());
            return _branches[_branches.Count - 1];
        }

        public List<T> get_Branch(GH_Path path)
        {
            var index = _paths.IndexOf(path);
            return index < 0 ? null : _branches[index];
        }

        IList IGH_Structure.get_Branch(GH_Path path) => get_Branch(path);

        public void Append(T data, GH_Path path) => EnsurePath(path).Add(data);

        public void AppendRange(IEnumerable<T> data, GH_Path path) => EnsurePath(path).AddRange(data);

        public T get_FirstItem(bool skipNulls) => AllData(skipNulls).FirstOrDefault();

        public IEnumerable<T> AllData(bool skipNulls) => _branches.SelectMany(b => b).Where(x => !skipNulls || x != null);

        IEnumerable<IGH_Goo> IGH_Structure.AllData(bool skipNulls) => AllData(skipNulls).Cast<IGH_Goo>();

        public void Clear()
        {
            _paths.Clear();
            _branches.Clear();
        }

        public IEnumerator<T> GetEnumerator() => AllData(false).GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }
}

namespace Grasshopper
{
    public class DataTree<T> : IGH_DataTree
    {
        private readonly List<GH_Path> _paths = new List<GH_Path>();
        private readonly List<List<T>> _branches = new List<List<T>>();

        public List<T> EnsurePath(GH_Path path)
        {
            var index = _paths.IndexOf(path);
            if (index >= 0) return _branches[index];
            _paths.Add(path);
            _branches.Add(new List<T>());
            return _branches[_branches.Count - 1];
        }

        public List<T> Branch(int index) => _branches[index];

        public void MergeWithParameter(IGH_Param param)
        {
            for (var i = 0; i < _paths.Count; i++) param.AddVolatileDataList(_paths[i], _branches[i]);
        }
    }
}
