using System;
using System.Windows.Forms;

namespace OekoTempWin
{
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "2.0.0.0")]
    [System.Diagnostics.DebuggerNonUserCodeAttribute()]
    internal class MyResource
    {
        static global::System.Resources.ResourceManager resourceMan;
        static global::System.Globalization.CultureInfo resourceCulture;

        internal MyResource()
        {
        }

        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Resources.ResourceManager ResourceManager
        {
            get
            {
                if (object.ReferenceEquals(resourceMan, null))
                {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("OekoTempWin.MyResource", typeof(MyResource).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }

        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Globalization.CultureInfo Culture
        {
            get
            {
                return resourceCulture;
            }
            set
            {
                resourceCulture = value;
            }
        }

        internal static string CatDiagSetting
        {
            get
            {
                return ResourceManager.GetString("CatDiagSetting", resourceCulture);
            }
        }

        internal static string DescDiagDirPath
        {
            get
            {
                return ResourceManager.GetString("DescDiagDirPath", resourceCulture);
            }
        }

        internal static string DescDiagFile
        {
            get
            {
                return ResourceManager.GetString("DescDiagFile", resourceCulture);
            }
        }

        internal static string DescDiagFilePrefix
        {
            get
            {
                return ResourceManager.GetString("DescDiagFilePrefix", resourceCulture);
            }
        }

        internal static string DescDiagVerb
        {
            get
            {
                return ResourceManager.GetString("DescDiagVerb", resourceCulture);
            }
        }

        internal static string DispDiagDir
        {
            get
            {
                return ResourceManager.GetString("DispDiagDir", resourceCulture);
            }
        }

        internal static string DispDiagFile
        {
            get
            {
                return ResourceManager.GetString("DispDiagFile", resourceCulture);
            }
        }

        internal static string DispDiagFilePrefix
        {
            get
            {
                return ResourceManager.GetString("DispDiagFilePrefix", resourceCulture);
            }
        }

        internal static string DispDiagVerg
        {
            get
            {
                return ResourceManager.GetString("DispDiagVerg", resourceCulture);
            }
        }
    }

    static class Program
    {
        [STAThread]
        static void Main()
        {
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            Application.Run(new FrmOekoTempWin());
        }
    }
}
