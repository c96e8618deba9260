namespace Cyclops.GH.Parameters
{
    /// <summary>
    /// An enum input that can generate its own Cyclops Enum source.
    /// </summary>
    public interface IEnumParam
    {
        /// <summary>
        /// EnumParam only adds a source when nothing is wired yet.
        /// </summary>
        void GenerateInput();
    }
}
