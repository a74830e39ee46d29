// Lib.Harmony patches of MAUI's net10.0 build where it has no seam: plain-object platform views for every handler,
// Application.Quit closing the app, permissions answered by the phone, alerts/action sheets/prompts shown on the phone, picked files opened for reading.
using HarmonyLib;
using Microsoft.Maui.ApplicationModel;
using Microsoft.Maui.Controls.Internals;
using Microsoft.Maui.Storage;

namespace AndroidHost
{
    static class Patches
    {
        static bool applied;

        public static void Apply()
        {
            if (applied) return;
            applied = true;
            var h = new Harmony("AndroidHost");
            void Patch(Type type, string method, string prefix = null, string finalizer = null) => h.Patch(AccessTools.Method(type, method),
                prefix: prefix == null ? null : new HarmonyMethod(typeof(Patches), prefix), finalizer: finalizer == null ? null : new HarmonyMethod(typeof(Patches), finalizer));
            Patch(typeof(Microsoft.Maui.Handlers.ElementHandler), "CreatePlatformElement", finalizer: nameof(PlainView));
            Patch(typeof(Microsoft.Maui.Handlers.ApplicationHandler), "MapTerminate", nameof(Terminate));
            var permission = typeof(Permissions.BasePlatformPermission);
            Patch(permission, "CheckStatusAsync", nameof(Status));
            Patch(permission, "RequestAsync", nameof(Request));
            Patch(permission, "ShouldShowRationale", nameof(Rationale));
            var alerts = typeof(Microsoft.Maui.Controls.Page).Assembly.GetType("Microsoft.Maui.Controls.Platform.AlertManager");
            Patch(alerts, "RequestAlert", nameof(Alert));
            Patch(alerts, "RequestActionSheet", nameof(ActionSheet));
            Patch(alerts, "RequestPrompt", nameof(Prompt));
            Patch(typeof(FileBase), "PlatformOpenReadAsync", nameof(OpenRead));
            h.Patch(AccessTools.Method(typeof(Microsoft.Maui.Controls.ScrollView), "OnScrollToRequested"), postfix: new HarmonyMethod(typeof(Patches), nameof(Scrolled)));
        }

        // A scroll view has no platform view to scroll: the position is taken at once and the scroll reported finished.
        static void Scrolled(Microsoft.Maui.Controls.ScrollView __instance, Microsoft.Maui.Controls.ScrollToRequestedEventArgs e)
        {
            var to = e.Mode == Microsoft.Maui.Controls.ScrollToMode.Element
                ? __instance.GetScrollPositionForElement((Microsoft.Maui.Controls.VisualElement)e.Element, e.Position) : new Point(e.ScrollX, e.ScrollY);
            __instance.SetScrolledPosition(to.X, to.Y);
            __instance.SendScrollFinished();
        }

        /// <summary>
        /// Only NotImplementedException is swallowed, and the handler gets a bare object as its
        /// platform view; any other exception still propagates.
        /// </summary>
        static Exception PlainView(Exception __exception, ref object __result)
        {
            if (__exception is not NotImplementedException) return __exception;
            __result = new object();
            return null;
        }

        static bool Terminate()
        {
            Task.Run(Phone.Quit);
            return false;
        }

        static PermissionStatus Granted => Phone.PermissionsGranted ? PermissionStatus.Granted : PermissionStatus.Denied;

        /// <summary>
        /// Every permission type gets the same answer, taken from Phone.PermissionsGranted.
        /// </summary>
        static bool Status(ref Task<PermissionStatus> __result)
        {
            __result = Task.FromResult(Granted);
            return false;
        }

        static bool Request(Permissions.BasePermission __instance, ref Task<PermissionStatus> __result)
        {
            // The permission class name is recorded, such as LocationWhenInUse.
            Phone.Request([__instance.GetType().Name]);
            return Status(ref __result);
        }

        /// <summary>
        /// Always false, whatever the permission.
        /// </summary>
        static bool Rationale(ref bool __result) => __result = false;

        static bool Alert(AlertArguments arguments)
        {
            // The result is true only when the accept button is answered.
            Phone.Show(new Dialog("alert", arguments.Title, arguments.Message, [arguments.Accept, arguments.Cancel], arguments.Accept,
                (b, _) => arguments.SetResult(b == arguments.Accept)), true);
            return false;
        }

        static bool ActionSheet(ActionSheetArguments arguments)
        {
            // A null destruction or cancel button is dropped by the Dialog constructor.
            Phone.Show(new Dialog("sheet", arguments.Title, null, [.. arguments.Buttons, arguments.Destruction, arguments.Cancel], null,
                (b, _) => arguments.SetResult(b)), true);
            return false;
        }

        static bool Prompt(PromptArguments arguments)
        {
            Phone.Show(new Dialog("prompt", arguments.Title, arguments.Message, [arguments.Accept, arguments.Cancel], arguments.Accept,
                (b, text) => arguments.SetResult(b == arguments.Accept ? text : null)) { Text = arguments.InitialValue }, true);
            return false;
        }

        static bool OpenRead(FileBase __instance, ref Task<Stream> __result)
        {
            __result = Task.FromResult<Stream>(File.OpenRead(__instance.FullPath));
            return false;
        }
    }
}
