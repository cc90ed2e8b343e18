using System.Collections.Generic;
using Autodesk.Windows;

namespace AutoCAD
{
    /// <summary>
    /// The buttons of the VelbeRex ribbon tab. They are built disabled, since every command needs
    /// the engine, and enabled once it reports ready.
    /// </summary>
    public class VelberexRibbonTools
    {
        private readonly List<RibbonButton> mButtons = new List<RibbonButton>();

        public void AddButton(RibbonButton button)
        {
            button.IsEnabled = false;
            mButtons.Add(button);
        }

        public void InitializeButtonStates()
        {
            foreach (RibbonButton button in mButtons)
            {
                button.IsEnabled = true;
            }
        }
    }
}
