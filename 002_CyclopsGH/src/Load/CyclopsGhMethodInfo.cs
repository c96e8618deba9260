/*
 * Reads a Cyclops method or constructor by reflection and describes it as a Grasshopper component:
 * its name, flags and one entry per argument. Each entry gets Grasshopper input and output indices
 * in the same order the component registers them. Attributes for names and descriptions are sought
 * on the argument, then on a matching property of the declaring type, then on the argument's type.
 * Defaults come from a DefaultValueAttribute, the language default, or a property of a sample
 * instance. At solve time GetInputData builds the argument array in declaration order, and
 * SetOutputData maps the return value and the out slots of that array back to outputs.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Types;
using Cyclops.Attributes;
using Cyclops.Objects.Enums;
using Cyclops.Objects;

namespace Cyclops.GH.Load
{
    public class CyclopsGhMethodInfo
    {
        public readonly string Description;
        public readonly MethodBase MethodBase;
        public readonly string Name;
        public readonly string NickName;
        /// <summary>
        /// One entry per method argument, in declaration order, so index i here matches index i of
        /// the argument array.
        /// </summary>
        public readonly List<CyclopsGhParamInfo> Parameters = new List<CyclopsGhParamInfo>();
        public readonly CyclopsGhOutputParam ReturnParameter;
        public readonly Guid Guid;
        public readonly bool Obsolete;
        public readonly bool IsRunProtected;
        /// <summary>
        /// The Scene argument, which is both an input and an output; if there are several, the last
        /// one is kept.
        /// </summary>
        public readonly CyclopsGhInputOutputParam SceneParam;

        #region static

        private static BaseInfoAttribute GetTypeInfoAttribute(Type type)
        {
            // intentionally ignoring the more globally defined ParamInfo here because TypeInfo is global
            TypeInfoAttribute attribute = type.GetCustomAttribute<TypeInfoAttribute>(false);
            if (attribute == null)
            {
                if (!type.IsGenericType)
                {
                    return null;
                }
                // For a generic type such as a list of some Cyclops type, the attribute of the
                // first type argument is used instead.
                attribute = type.GenericTypeArguments[0].GetCustomAttribute<TypeInfoAttribute>(false);
            }

            return attribute;
        }

        private static BaseInfoAttribute GetParameterAttribute(ParameterInfo parameterInfo)
        {
            return parameterInfo.GetCustomAttribute<ParameterInfoAttribute>(false);
        }

        private static BaseInfoAttribute GetPropertyAttribute(PropertyInfo property)
        {
            BaseInfoAttribute attribute = property.GetCustomAttribute<PropertyInfoAttribute>(false);
            if (attribute == null)
            {
                // Falls back to the attribute on the property's type.
                attribute = property.PropertyType.GetCustomAttribute<TypeInfoAttribute>(false);
            }
            return attribute;
        }

        #endregion static

        public CyclopsGhMethodInfo(BaseInfoAttribute infoAttribute, MethodBase methodBase)
        {
            Name = infoAttribute.Name;
            NickName = infoAttribute.NickName;
            Description = infoAttribute.Description;
            MethodBase = methodBase;
            Obsolete = methodBase.GetCustomAttribute<ObsoleteAttribute>(false) != null;

            if (infoAttribute is MethodInfoAttribute methodInfoAttribute)
            {
                // Only a MethodInfoAttribute carries a Guid and run protection; other attributes
                // leave Guid empty, so saving stores the method name instead.
                Guid = methodInfoAttribute.Guid;
                IsRunProtected = methodInfoAttribute.IsRunProtected;
            }

            Type cyclopsType = methodBase.DeclaringType;

            int inputParamCount = 0;
            int outputParamCount = 0;

            if (IsRunProtected)
            {
                // Input 0 is taken by the Run toggle that the component registers first.
                inputParamCount++;
            }

            if (methodBase is MethodInfo methodInfo && methodInfo.ReturnParameter != null && methodInfo.ReturnParameter.ParameterType != typeof(void))
            {
                BaseInfoAttribute paramAttribute =
                    methodInfo.GetCustomAttribute<MethodOutputInfoAttribute>(false);
                if (paramAttribute == null)
                {
                    // The attribute on the method wins over the one on its return type; without
                    // either, the method cannot be described and construction fails.
                    paramAttribute = methodInfo.ReturnType.GetCustomAttribute<TypeInfoAttribute>(false) ?? throw new ArgumentException($"Unable to locate return parameter info attribute for parameter {methodInfo.ReturnParameter.Name}.");
                }

                // Output index 0 goes to the return value.
                ReturnParameter = new CyclopsGhOutputParam(outputParamCount, paramAttribute, methodInfo.ReturnType, null);
                outputParamCount++;
            }
            else if (methodBase is ConstructorInfo)
            {
                // A constructor's result is an instance of its declaring type, described by that
                // type's attribute.
                ReturnParameter = new CyclopsGhOutputParam(outputParamCount, cyclopsType.GetCustomAttribute<TypeInfoAttribute>(false), cyclopsType, null);
                outputParamCount++;
            }

            // we need to construct an object to retrieve the default value if PropertyInfo is present
            object testCyclopsObject = null;
            if (cyclopsType?.GetConstructor(Type.EmptyTypes) != null)
            {
                // Only types with a parameterless constructor get a sample instance; its property
                // values serve as defaults further down.
                testCyclopsObject = Activator.CreateInstance(cyclopsType);
            }

            // use .DefaultValue to retrieve the value of an optional parameter

            // test each parameter to determine the type and amount of info attributes
            foreach (ParameterInfo parameterInfo in methodBase.GetParameters())
            {
                CyclopsGhParamInfo ghParamInfo;
                if (parameterInfo.IsOut)
                {
                    // this is an output parameter

                    BaseInfoAttribute paramAttribute = GetParameterAttribute(parameterInfo) ?? GetTypeInfoAttribute(parameterInfo.ParameterType.GetElementType());
                    if (paramAttribute == null)
                    {
                        throw new ArgumentException($"Unable to locate out parameter info attribute for parameter {parameterInfo.Name}.");
                    }
                    ghParamInfo = new CyclopsGhOutputParam(outputParamCount, paramAttribute, parameterInfo.ParameterType.GetElementType(), null);
                    outputParamCount++;
                }
                else if (parameterInfo.ParameterType == typeof(Scene))
                {
                    BaseInfoAttribute paramAttribute = GetParameterAttribute(parameterInfo) ?? GetTypeInfoAttribute(parameterInfo.ParameterType);

                    if (paramAttribute == null)
                    {
                        throw new ArgumentException($"Unable to locate ref parameter info attribute for parameter {parameterInfo.Name}.");
                    }

                    bool isOptional = parameterInfo.GetCustomAttribute<OptionalAttribute>(false) != null;

                    // The Scene argument takes one input and one output index, so both counters
                    // advance.
                    SceneParam = new CyclopsGhInputOutputParam(inputParamCount, outputParamCount, paramAttribute, parameterInfo.ParameterType, isOptional);
                    ghParamInfo = SceneParam;

                    inputParamCount++;
                    outputParamCount++;
                }
                else
                {
                    // this is an input name

                    PropertyInfo propertyInfo =
                        cyclopsType.GetProperty(parameterInfo.Name.FirstCharToUpper());

                    // The matching property is found by capitalising the first letter of the
                    // argument name, for example radius to Radius; attributes are taken from the
                    // argument, then the property, then the argument type.
                    BaseInfoAttribute paramAttribute = GetParameterAttribute(parameterInfo) ??
                                                                 (propertyInfo != null
                                                                     ? GetPropertyAttribute(propertyInfo)
                                                                     : GetTypeInfoAttribute(
                                                                         parameterInfo.ParameterType));
                    if (paramAttribute == null)
                    {
                        throw new ArgumentException($"Unable to locate input parameter info attribute for parameter {parameterInfo.Name}.");
                    }

                    // Defaults are chosen in order: the DefaultValueAttribute; then the language
                    // default, or DBNull when there is none, if a default exists or no property or
                    // sample instance is available; otherwise the sample instance's property
                    // value, with null turned into DBNull.
                    object defaultValue;
                    object defaultValueAttribute = parameterInfo.GetCustomAttribute<DefaultValueAttribute>(false);

                    // Primitive and enum defaults are the attribute's first constructor argument;
                    // any other type is built by passing all of the attribute's arguments to one
                    // of its constructors.
                    if (defaultValueAttribute != null)
                    {
                        // attribute is defined
                        Type t = parameterInfo.ParameterType.HasElementType ? parameterInfo.ParameterType.GetElementType() : parameterInfo.ParameterType;
                        // Arrays and by-reference types reduce to their element type, then a
                        // constructed generic to its first argument, so a list of doubles yields
                        // double.
                        t = t.IsConstructedGenericType ? t.GetGenericArguments()[0] : t;

                        // This is an input parameter
                        // ReSharper disable once PossibleNullReferenceException
                        defaultValue = t.IsPrimitive || t.IsEnum
                            ? ((DefaultValueAttribute)defaultValueAttribute).ConstructorArguments[0]
                            : Activator.CreateInstance(t, ((DefaultValueAttribute)defaultValueAttribute).ConstructorArguments);
                    }
                    else if (parameterInfo.DefaultValue != DBNull.Value || propertyInfo == null || testCyclopsObject == null)
                    {
                        // optional attribute not defined or unable to retrieve a default
                        defaultValue = parameterInfo.DefaultValue;
                    }
                    else
                    {
                        // get default value from cyclops object
                        defaultValue = propertyInfo.GetValue(testCyclopsObject) ?? DBNull.Value;
                    }

                    bool isOptional = parameterInfo.GetCustomAttribute<OptionalAttribute>(false) != null;
                    // Inputs are numbered in declaration order, after Run and alongside any Scene
                    // input.
                    ghParamInfo = new CyclopsGhInputParam(inputParamCount, parameterInfo.ParameterType, defaultValue, paramAttribute, isOptional);
                    inputParamCount++;
                }

                Parameters.Add(ghParamInfo);
            }
        }

        /// <summary>
        /// Returns true whenever it returns; failures are thrown instead.
        /// </summary>
        public bool GetInputData(IGH_DataAccess da, out object[] data)
        {
            var dataItems = new List<object>();
            foreach (CyclopsGhParamInfo param in Parameters)
            {
                if (param is CyclopsGhInputParam || param is CyclopsGhInputOutputParam)
                {
                    if (param.Access == GH_ParamAccess.item)
                    {
                        IGH_Goo instance = null;
                        // A missing item throws only for value types; for class types null is
                        // passed to the method.
                        if (!da.GetData(param.InputIndex, ref instance) && !param.UnderlyingCyclopsType.IsClass)
                        {
                            throw new ArgumentException("Input parameter " + param.Name + " failed to collect tempData.");
                        }

                        // Grasshopper numbers arrive as double, so the boxed value is unboxed as
                        // double and then narrowed, for example 0.1 becomes 0.1f.
                        if (param.UnderlyingCyclopsType == typeof(float))
                        {
                            // for single precision floats, cast the ref limit data to double then assign
                            dataItems.Add((float)(double)instance.ScriptVariable());
                        }
                        else
                        {
                            dataItems.Add(instance == null ? null : param.ConvertFromGhData(instance.ScriptVariable()));
                        }
                    }
                    else
                    {
                        List<IGH_Goo> instanceList = new List<IGH_Goo>();
                        da.GetDataList(param.InputIndex, instanceList);
                        // List access converts the whole collected list into a single argument.
                        dataItems.Add(param.ConvertFromGhDataList(instanceList));
                    }
                }
                else if (param is CyclopsGhOutputParam)
                {
                    // make space for the output limit data
                    dataItems.Add(null);
                }
            }

            // The array length equals the number of arguments, which SetOutputData relies on.
            data = dataItems.ToArray();
            return true;
        }

        public void SetOutputData(IGH_DataAccess da, object[] parameterValues, object returnValue)
        {
            // The return value goes to its own output first, through item or list conversion
            // according to its access.
            if (ReturnParameter != null)
            {
                if (ReturnParameter.Access == GH_ParamAccess.item)
                {
                    da.SetData(ReturnParameter.OutputIndex, ReturnParameter.ConvertToGhData(returnValue));
                }
                else
                {
                    da.SetDataList(ReturnParameter.OutputIndex, ReturnParameter.ConvertToGhDataList(returnValue));
                }
            }

            // Index i addresses both the argument array and Parameters, which GetInputData built
            // in the same order.
            for (int i = 0; i < parameterValues.Length; i++)
            {
                // Only entries that are CyclopsGhOutputParam are written; the other slots in the
                // array are skipped.
                if (Parameters[i] is CyclopsGhOutputParam)
                {
                    if (Parameters[i].Access == GH_ParamAccess.item)
                    {
                        da.SetData(Parameters[i].OutputIndex, Parameters[i].ConvertToGhData(parameterValues[i]));
                    }
                    else
                    {
                        da.SetDataList(Parameters[i].OutputIndex, Parameters[i].ConvertToGhDataList(parameterValues[i]));
                    }
                }
            }
        }
    }
}
