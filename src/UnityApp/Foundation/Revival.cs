using System;

namespace UnityApp.Foundation
{
    /// <summary>
    /// The revival offer of the configured scheme: accepting raises OnAccept once, denying drops it.
    /// </summary>
    public static class Revival
    {
        public static event Action OnAccept = delegate { };

        public static AdSchemeType? pendingRevivalAdScheme = AppConfig.GetAdSchemeConfig().revivalScheme;

        public static void Accept()
        {
            if (pendingRevivalAdScheme != null)
            {
                OnAccept();
                pendingRevivalAdScheme = null;
            }
        }

        public static void Deny()
        {
            pendingRevivalAdScheme = null;
        }
    }
}
