namespace UpdaterClient.Properties
{
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "17.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    internal class Resources
    {
        private static global::System.Resources.ResourceManager resourceMan;

        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Resources.ResourceManager ResourceManager
        {
            get
            {
                if (object.ReferenceEquals(resourceMan, null))
                {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("UpdaterClient.Properties.Resources", typeof(Resources).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }

        internal static System.Drawing.Bitmap Background
        {
            get
            {
                object obj = ResourceManager.GetObject("Background");
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        internal static System.Drawing.Bitmap bg1
        {
            get
            {
                object obj = ResourceManager.GetObject("bg1");
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        internal static System.Drawing.Bitmap closehov
        {
            get
            {
                object obj = ResourceManager.GetObject("closehov");
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        internal static System.Drawing.Bitmap File
        {
            get
            {
                object obj = ResourceManager.GetObject("File");
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        internal static System.Drawing.Bitmap full_check_enabled
        {
            get
            {
                object obj = ResourceManager.GetObject("full_check_enabled");
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        internal static System.Drawing.Bitmap minihov
        {
            get
            {
                object obj = ResourceManager.GetObject("minihov");
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        internal static System.Drawing.Bitmap patches_background
        {
            get
            {
                object obj = ResourceManager.GetObject("patches_background");
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        internal static System.Drawing.Bitmap patches_disabled
        {
            get
            {
                object obj = ResourceManager.GetObject("patches_disabled");
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        internal static System.Drawing.Bitmap patches_enabled
        {
            get
            {
                object obj = ResourceManager.GetObject("patches_enabled");
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        internal static System.Drawing.Bitmap Protection_disabled
        {
            get
            {
                object obj = ResourceManager.GetObject("Protection_disabled");
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        internal static System.Drawing.Bitmap Protection_enabled
        {
            get
            {
                object obj = ResourceManager.GetObject("Protection_enabled");
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        internal static System.Drawing.Bitmap @set
        {
            get
            {
                object obj = ResourceManager.GetObject("set");
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        internal static System.Drawing.Bitmap start_disabled
        {
            get
            {
                object obj = ResourceManager.GetObject("start_disabled");
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        internal static System.Drawing.Bitmap start_enabled
        {
            get
            {
                object obj = ResourceManager.GetObject("start_enabled");
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        internal static System.Drawing.Bitmap stop_enabled
        {
            get
            {
                object obj = ResourceManager.GetObject("stop_enabled");
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        internal static System.Drawing.Bitmap Total
        {
            get
            {
                object obj = ResourceManager.GetObject("Total");
                return ((System.Drawing.Bitmap)(obj));
            }
        }
    }
}
