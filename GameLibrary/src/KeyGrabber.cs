using System;
using Microsoft.Xna.Framework;

namespace GameLibrary
{
    /// <summary>
    /// Passes the game window's typed characters and key downs (as Windows virtual-key codes, see
    /// VK_Codes) to whoever listens.
    /// </summary>
    public static class KeyGrabber
    {
        public static event Action<char> InboundCharEvent;
        public static event Action<int> InboundVKEvent;

        private static GameWindow m_Window;

        /// <summary>
        /// Listens to one window; attaching the same window again does nothing.
        /// </summary>
        public static void Attach(GameWindow window)
        {
            if (window == m_Window)
                return;
            m_Window = window;
            window.TextInput += (sender, e) => { if (InboundCharEvent != null) InboundCharEvent(e.Character); };
            window.KeyDown += (sender, e) => { if (InboundVKEvent != null) InboundVKEvent((int)e.Key); };
        }
    }
}
