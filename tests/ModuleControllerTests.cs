/*
 * Checks that ModuleController.ActivateModule cleans up the previously active component before
 * activating the next, using a component that appends its name and each call to a list the test
 * owns. The controller's active component is static, so it carries over between tests.
 */
using System.Collections.Generic;
using TELRIDEX;
using Xunit;

namespace Tests
{
    public class ModuleControllerTests
    {
        // Stands in for a loaded module's component, such as Module_T50, and records its calls.
        public class RecordingComponent
        {
            private readonly string name;
            /// <summary>
            /// Shared across components so one list shows the order of calls between them.
            /// </summary>
            private readonly List<string> calls;

            public RecordingComponent(string name, List<string> calls)
            {
                this.name = name;
                this.calls = calls;
            }

            public void ActivateModule()
            {
                calls.Add(name + ".ActivateModule");
            }

            public void Cleanup()
            {
                calls.Add(name + ".Cleanup");
            }
        }

        [Fact]
        public void ChoosingAnotherModuleCleansUpTheOneBefore()
        {
            List<string> calls = new List<string>();

            // A component left active by an earlier test is cleaned up here, but it writes to that
            // test's list, so this list still begins with first.ActivateModule.
            ModuleController.ActivateModule(new RecordingComponent("first", calls));
            ModuleController.ActivateModule(new RecordingComponent("second", calls));

            Assert.Equal(new[] { "first.ActivateModule", "first.Cleanup", "second.ActivateModule" }, calls);
        }

        [Fact]
        public void ChoosingTheSameModuleAgainCleansItUpFirst()
        {
            // Module_T50 clears the simulators it found in Cleanup; without it a second activation
            // lists each simulator twice.
            List<string> calls = new List<string>();
            RecordingComponent module = new RecordingComponent("module", calls);

            ModuleController.ActivateModule(module);
            ModuleController.ActivateModule(module);

            Assert.Equal(new[] { "module.ActivateModule", "module.Cleanup", "module.ActivateModule" }, calls);
        }
    }
}
