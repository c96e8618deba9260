/*
 * Exposes named entries of the assembly's resource set as static properties, and each property
 * reads its entry by a key identical to its own name. A single ResourceManager is created on first
 * use and then reused, and the Culture value is passed to every lookup. Binary entries come back
 * as byte arrays and text entries as strings.
 */
namespace Cyclops.Properties;
[global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "17.0.0.0")]
[global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
public class Resources
{
    /// <summary>
    /// Holds the cached manager. It stays null until the ResourceManager getter first runs.
    /// </summary>
    private static global::System.Resources.ResourceManager resourceMan;
    /// <summary>
    /// This is null by default, and then each lookup uses the current thread's UI culture.
    /// </summary>
    private static global::System.Globalization.CultureInfo resourceCulture;
    /// <summary>
    /// The constructor is internal and empty. Every member is static, so no instance is needed
    /// outside this assembly.
    /// </summary>
    [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
    internal Resources()
    {
    }
    /// <summary>
    /// EditorBrowsable Advanced hides this member from default completion lists in editors that
    /// honour the attribute. The member can still be called.
    /// </summary>
    [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
    public static global::System.Resources.ResourceManager ResourceManager
    {
        get
        {
            // On first use, the base name "Cyclops.Properties.Resources" and this class's assembly
            // tell the manager where to find the resource set. Later calls skip this block and
            // return the same instance.
            if (object.ReferenceEquals(resourceMan, null))
            {
                global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("Cyclops.Properties.Resources", typeof(Resources).Assembly);
                resourceMan = temp;
            }
            return resourceMan;
        }
    }
    [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
    public static global::System.Globalization.CultureInfo Culture
    {
        get
        {
            return resourceCulture;
        }
        // Setting this sends every later property read to that culture's resources. When an entry
        // is absent, the manager falls back through its usual culture chain.
        set
        {
            resourceCulture = value;
        }
    }
    /// <summary>
    /// This class keeps no copy of the result, so each get asks the manager again.
    /// </summary>
    public static byte[] Check_Updates
    {
        get
        {
            // GetObject returns null when no entry has this key, and the cast passes that through
            // as a null array. An entry of another type makes the cast throw InvalidCastException.
            object obj = ResourceManager.GetObject("Check_Updates", resourceCulture);
            return ((byte[])(obj));
        }
    }
    /// <summary>
    /// Every byte-array property below follows this same pattern, and only the key differs. The key
    /// must match the resource entry name exactly, because renaming the property alone does not
    /// change the string that is looked up.
    /// </summary>
    public static byte[] Ctor_AddObjects
    {
        get
        {
            object obj = ResourceManager.GetObject("Ctor_AddObjects", resourceCulture);
            return ((byte[])(obj));
        }
    }
    public static byte[] Ctor_AnalysisPoint
    {
        get
        {
            object obj = ResourceManager.GetObject("Ctor_AnalysisPoint", resourceCulture);
            return ((byte[])(obj));
        }
    }
    public static byte[] Ctor_CumulativeSky
    {
        get
        {
            object obj = ResourceManager.GetObject("Ctor_CumulativeSky", resourceCulture);
            return ((byte[])(obj));
        }
    }
    public static byte[] Ctor_DaylightAnalysis
    {
        get
        {
            object obj = ResourceManager.GetObject("Ctor_DaylightAnalysis", resourceCulture);
            return ((byte[])(obj));
        }
    }
    public static byte[] Ctor_Enum
    {
        get
        {
            object obj = ResourceManager.GetObject("Ctor_Enum", resourceCulture);
            return ((byte[])(obj));
        }
    }
    public static byte[] Ctor_FilterResults
    {
        get
        {
            object obj = ResourceManager.GetObject("Ctor_FilterResults", resourceCulture);
            return ((byte[])(obj));
        }
    }
    public static byte[] Ctor_Geometry
    {
        get
        {
            object obj = ResourceManager.GetObject("Ctor_Geometry", resourceCulture);
            return ((byte[])(obj));
        }
    }
    public static byte[] Ctor_GeometryGroup
    {
        get
        {
            object obj = ResourceManager.GetObject("Ctor_GeometryGroup", resourceCulture);
            return ((byte[])(obj));
        }
    }
    public static byte[] Ctor_GetCleanMesh
    {
        get
        {
            object obj = ResourceManager.GetObject("Ctor_GetCleanMesh", resourceCulture);
            return ((byte[])(obj));
        }
    }
    public static byte[] Ctor_GetPropertyValue
    {
        get
        {
            object obj = ResourceManager.GetObject("Ctor_GetPropertyValue", resourceCulture);
            return ((byte[])(obj));
        }
    }
    public static byte[] Ctor_Gradient
    {
        get
        {
            object obj = ResourceManager.GetObject("Ctor_Gradient", resourceCulture);
            return ((byte[])(obj));
        }
    }
    public static byte[] Ctor_Hemisphere
    {
        get
        {
            object obj = ResourceManager.GetObject("Ctor_Hemisphere", resourceCulture);
            return ((byte[])(obj));
        }
    }
    public static byte[] Ctor_InteractiveGradient
    {
        get
        {
            object obj = ResourceManager.GetObject("Ctor_InteractiveGradient", resourceCulture);
            return ((byte[])(obj));
        }
    }
    public static byte[] Ctor_Location
    {
        get
        {
            object obj = ResourceManager.GetObject("Ctor_Location", resourceCulture);
            return ((byte[])(obj));
        }
    }
    public static byte[] Ctor_Material
    {
        get
        {
            object obj = ResourceManager.GetObject("Ctor_Material", resourceCulture);
            return ((byte[])(obj));
        }
    }
    public static byte[] Ctor_RadiationAnalysis
    {
        get
        {
            object obj = ResourceManager.GetObject("Ctor_RadiationAnalysis", resourceCulture);
            return ((byte[])(obj));
        }
    }
    public static byte[] Ctor_RemoveObject
    {
        get
        {
            object obj = ResourceManager.GetObject("Ctor_RemoveObject", resourceCulture);
            return ((byte[])(obj));
        }
    }
    public static byte[] Ctor_SamplingSettings
    {
        get
        {
            object obj = ResourceManager.GetObject("Ctor_SamplingSettings", resourceCulture);
            return ((byte[])(obj));
        }
    }
    public static byte[] Ctor_Scene
    {
        get
        {
            object obj = ResourceManager.GetObject("Ctor_Scene", resourceCulture);
            return ((byte[])(obj));
        }
    }
    public static byte[] Ctor_SetCustomData
    {
        get
        {
            object obj = ResourceManager.GetObject("Ctor_SetCustomData", resourceCulture);
            return ((byte[])(obj));
        }
    }
    public static byte[] Ctor_ShadingMaskAnalysis
    {
        get
        {
            object obj = ResourceManager.GetObject("Ctor_ShadingMaskAnalysis", resourceCulture);
            return ((byte[])(obj));
        }
    }
    public static byte[] Ctor_SkyCoefficients
    {
        get
        {
            object obj = ResourceManager.GetObject("Ctor_SkyCoefficients", resourceCulture);
            return ((byte[])(obj));
        }
    }
    public static byte[] Ctor_SkyComponentAnalysis
    {
        get
        {
            object obj = ResourceManager.GetObject("Ctor_SkyComponentAnalysis", resourceCulture);
            return ((byte[])(obj));
        }
    }
    public static byte[] Ctor_SkyInstance
    {
        get
        {
            object obj = ResourceManager.GetObject("Ctor_SkyInstance", resourceCulture);
            return ((byte[])(obj));
        }
    }
    public static byte[] Ctor_SkySeries
    {
        get
        {
            object obj = ResourceManager.GetObject("Ctor_SkySeries", resourceCulture);
            return ((byte[])(obj));
        }
    }
    public static byte[] Ctor_SunlightHourAnalysis
    {
        get
        {
            object obj = ResourceManager.GetObject("Ctor_SunlightHourAnalysis", resourceCulture);
            return ((byte[])(obj));
        }
    }
    public static byte[] Ctor_SunlightObstructionAnalysis
    {
        get
        {
            object obj = ResourceManager.GetObject("Ctor_SunlightObstructionAnalysis", resourceCulture);
            return ((byte[])(obj));
        }
    }
    public static byte[] Ctor_SunRig
    {
        get
        {
            object obj = ResourceManager.GetObject("Ctor_SunRig", resourceCulture);
            return ((byte[])(obj));
        }
    }
    public static byte[] Ctor_TemplateFiles
    {
        get
        {
            object obj = ResourceManager.GetObject("Ctor_TemplateFiles", resourceCulture);
            return ((byte[])(obj));
        }
    }
    public static byte[] Ctor_TimePattern
    {
        get
        {
            object obj = ResourceManager.GetObject("Ctor_TimePattern", resourceCulture);
            return ((byte[])(obj));
        }
    }
    public static byte[] Ctor_TutorialFiles
    {
        get
        {
            object obj = ResourceManager.GetObject("Ctor_TutorialFiles", resourceCulture);
            return ((byte[])(obj));
        }
    }
    public static byte[] Ctor_VisibilityMask
    {
        get
        {
            object obj = ResourceManager.GetObject("Ctor_VisibilityMask", resourceCulture);
            return ((byte[])(obj));
        }
    }
    public static byte[] Ctor_Weather
    {
        get
        {
            object obj = ResourceManager.GetObject("Ctor_Weather", resourceCulture);
            return ((byte[])(obj));
        }
    }
    public static byte[] Cyclops_Logo_16px
    {
        get
        {
            object obj = ResourceManager.GetObject("Cyclops_Logo_16px", resourceCulture);
            return ((byte[])(obj));
        }
    }
    public static byte[] Cyclops_Logo_24px
    {
        get
        {
            object obj = ResourceManager.GetObject("Cyclops_Logo_24px", resourceCulture);
            return ((byte[])(obj));
        }
    }
    public static byte[] CyclopsLogo
    {
        get
        {
            object obj = ResourceManager.GetObject("CyclopsLogo", resourceCulture);
            return ((byte[])(obj));
        }
    }
    public static byte[] CyclopsLogoText
    {
        get
        {
            object obj = ResourceManager.GetObject("CyclopsLogoText", resourceCulture);
            return ((byte[])(obj));
        }
    }
    public static string DocumentationURL
    {
        get
        {
            // GetString returns null for a missing key. It throws InvalidOperationException when
            // the entry exists but is not a string.
            return ResourceManager.GetString("DocumentationURL", resourceCulture);
        }
    }
    public static byte[] Enum_16
    {
        get
        {
            object obj = ResourceManager.GetObject("Enum_16", resourceCulture);
            return ((byte[])(obj));
        }
    }
    public static byte[] Filter_16_SunlightObstructionResult
    {
        get
        {
            object obj = ResourceManager.GetObject("Filter_16_SunlightObstructionResult", resourceCulture);
            return ((byte[])(obj));
        }
    }
    public static byte[] Filter_SunlightObstructionResult
    {
        get
        {
            object obj = ResourceManager.GetObject("Filter_SunlightObstructionResult", resourceCulture);
            return ((byte[])(obj));
        }
    }
    public static string GrasshopperComponentURL
    {
        get
        {
            return ResourceManager.GetString("GrasshopperComponentURL", resourceCulture);
        }
    }
    public static byte[] Menu_Documentation
    {
        get
        {
            object obj = ResourceManager.GetObject("Menu_Documentation", resourceCulture);
            return ((byte[])(obj));
        }
    }
    public static byte[] Menu_Documentation_16
    {
        get
        {
            object obj = ResourceManager.GetObject("Menu_Documentation_16", resourceCulture);
            return ((byte[])(obj));
        }
    }
    public static byte[] Menu_Help
    {
        get
        {
            object obj = ResourceManager.GetObject("Menu_Help", resourceCulture);
            return ((byte[])(obj));
        }
    }
    public static byte[] Menu_TemplateFiles
    {
        get
        {
            object obj = ResourceManager.GetObject("Menu_TemplateFiles", resourceCulture);
            return ((byte[])(obj));
        }
    }
    public static byte[] Menu_TutorialFiles
    {
        get
        {
            object obj = ResourceManager.GetObject("Menu_TutorialFiles", resourceCulture);
            return ((byte[])(obj));
        }
    }
    public static byte[] Nuget_Logo
    {
        get
        {
            object obj = ResourceManager.GetObject("Nuget_Logo", resourceCulture);
            return ((byte[])(obj));
        }
    }
    public static byte[] Param_AnalysisPoint
    {
        get
        {
            object obj = ResourceManager.GetObject("Param_AnalysisPoint", resourceCulture);
            return ((byte[])(obj));
        }
    }
    public static byte[] Param_CumulativeSky
    {
        get
        {
            object obj = ResourceManager.GetObject("Param_CumulativeSky", resourceCulture);
            return ((byte[])(obj));
        }
    }
    public static byte[] Param_CyclopsObject
    {
        get
        {
            object obj = ResourceManager.GetObject("Param_CyclopsObject", resourceCulture);
            return ((byte[])(obj));
        }
    }
    public static byte[] Param_Geometry
    {
        get
        {
            object obj = ResourceManager.GetObject("Param_Geometry", resourceCulture);
            return ((byte[])(obj));
        }
    }
    public static byte[] Param_GeometryGroup
    {
        get
        {
            object obj = ResourceManager.GetObject("Param_GeometryGroup", resourceCulture);
            return ((byte[])(obj));
        }
    }
    public static byte[] Param_Gradient
    {
        get
        {
            object obj = ResourceManager.GetObject("Param_Gradient", resourceCulture);
            return ((byte[])(obj));
        }
    }
    public static byte[] Param_Hemisphere
    {
        get
        {
            object obj = ResourceManager.GetObject("Param_Hemisphere", resourceCulture);
            return ((byte[])(obj));
        }
    }
    public static byte[] Param_Material
    {
        get
        {
            object obj = ResourceManager.GetObject("Param_Material", resourceCulture);
            return ((byte[])(obj));
        }
    }
    public static byte[] Param_MaterialModifier
    {
        get
        {
            object obj = ResourceManager.GetObject("Param_MaterialModifier", resourceCulture);
            return ((byte[])(obj));
        }
    }
    public static byte[] Param_SamplingSettings
    {
        get
        {
            object obj = ResourceManager.GetObject("Param_SamplingSettings", resourceCulture);
            return ((byte[])(obj));
        }
    }
    public static byte[] Param_Scene
    {
        get
        {
            object obj = ResourceManager.GetObject("Param_Scene", resourceCulture);
            return ((byte[])(obj));
        }
    }
    public static byte[] Param_SceneObject
    {
        get
        {
            object obj = ResourceManager.GetObject("Param_SceneObject", resourceCulture);
            return ((byte[])(obj));
        }
    }
    public static byte[] Param_ShadingMask
    {
        get
        {
            object obj = ResourceManager.GetObject("Param_ShadingMask", resourceCulture);
            return ((byte[])(obj));
        }
    }
    public static byte[] Param_Sky
    {
        get
        {
            object obj = ResourceManager.GetObject("Param_Sky", resourceCulture);
            return ((byte[])(obj));
        }
    }
    public static byte[] Param_SkyCoefficients
    {
        get
        {
            object obj = ResourceManager.GetObject("Param_SkyCoefficients", resourceCulture);
            return ((byte[])(obj));
        }
    }
    public static byte[] Param_SkyInstance
    {
        get
        {
            object obj = ResourceManager.GetObject("Param_SkyInstance", resourceCulture);
            return ((byte[])(obj));
        }
    }
    public static byte[] Param_SkySeries
    {
        get
        {
            object obj = ResourceManager.GetObject("Param_SkySeries", resourceCulture);
            return ((byte[])(obj));
        }
    }
    public static byte[] Param_SunlightObstructionResult
    {
        get
        {
            object obj = ResourceManager.GetObject("Param_SunlightObstructionResult", resourceCulture);
            return ((byte[])(obj));
        }
    }
    public static byte[] Param_SunRig
    {
        get
        {
            object obj = ResourceManager.GetObject("Param_SunRig", resourceCulture);
            return ((byte[])(obj));
        }
    }
    public static byte[] Param_Text3d
    {
        get
        {
            object obj = ResourceManager.GetObject("Param_Text3d", resourceCulture);
            return ((byte[])(obj));
        }
    }
    public static byte[] Param_TimePattern
    {
        get
        {
            object obj = ResourceManager.GetObject("Param_TimePattern", resourceCulture);
            return ((byte[])(obj));
        }
    }
    public static byte[] Param_VisibilityMask
    {
        get
        {
            object obj = ResourceManager.GetObject("Param_VisibilityMask", resourceCulture);
            return ((byte[])(obj));
        }
    }
    public static byte[] Param_Weather
    {
        get
        {
            object obj = ResourceManager.GetObject("Param_Weather", resourceCulture);
            return ((byte[])(obj));
        }
    }
    public static string PlusDocumentationURL
    {
        get
        {
            return ResourceManager.GetString("PlusDocumentationURL", resourceCulture);
        }
    }
    public static string PrefixConstructorIcon
    {
        get
        {
            return ResourceManager.GetString("PrefixConstructorIcon", resourceCulture);
        }
    }
    public static string PrefixFilter16Icon
    {
        get
        {
            return ResourceManager.GetString("PrefixFilter16Icon", resourceCulture);
        }
    }
    public static string PrefixFilterIcon
    {
        get
        {
            return ResourceManager.GetString("PrefixFilterIcon", resourceCulture);
        }
    }
    public static string PrefixParameterIcon
    {
        get
        {
            return ResourceManager.GetString("PrefixParameterIcon", resourceCulture);
        }
    }
    /// <summary>
    /// Like every text entry, this is read with the culture in effect at the moment of the call, so
    /// changing Culture between reads can give different values.
    /// </summary>
    public static string TermsURL
    {
        get
        {
            return ResourceManager.GetString("TermsURL", resourceCulture);
        }
    }
}
