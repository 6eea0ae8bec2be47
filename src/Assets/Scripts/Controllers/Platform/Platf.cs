/*
 * Creates the platform object on the first read of Inst and keeps it for the whole run, so every
 * caller shares one instance and its state.
 */
using Assets.MeldeFen.Common.Platform;
using UnityEngine;

namespace Assets.Scripts.Controllers.Platform
{
    /// <summary>The run's one platform, chosen by Application.platform.</summary>
    public static class Platf
    {
        private static AbstractPlatform inst;

        /// <summary>
        /// Application.platform is read only on that first access, so the choice never changes
        /// later in the run.
        /// </summary>
        public static AbstractPlatform Inst => inst ?? (inst = Create(Application.platform));

        private static AbstractPlatform Create(RuntimePlatform platform)
        {
            switch (platform)
            {
                case RuntimePlatform.Android:
                    return new AndroidPlatform();
                case RuntimePlatform.IPhonePlayer:
                    return new iOSPlatform();
                case RuntimePlatform.WebGLPlayer:
                    return new Scripts.Platform.WebGLPlatform();
                case RuntimePlatform.WindowsWebPlayer:
                case RuntimePlatform.OSXWebPlayer:
                    return new WebPlayerPlatform();
                case RuntimePlatform.WindowsEditor:
                    return new WinEditorPlatform();
                default:
                    // Any platform not listed above falls back to this, including the macOS editor
                    // and standalone builds.
                    return new OtherPlatform();
            }
        }
    }
}
