using System.Collections.Generic;

namespace TELRIDEX
{
    /// <summary>
    /// Holds the modules loaded from the Modules folder and the one that is active.
    /// </summary>
    public static class ModuleController
    {
        public class Module
        {
            public dynamic Component;
            public object ModuleImage;
            public string ModuleName;
            public string Version;
            public string ObjectName;
        }

        public static List<Module> Modules = new List<Module>();

        private static dynamic active_component;

        public static void ActivateModule(dynamic component)
        {
            // The module that was active before is cleaned up first, even when it is chosen again.
            if (active_component != null)
            {
                active_component.Cleanup();
            }

            component.ActivateModule();
            active_component = component;
        }
    }
}
