/*
 * Build either makes the tab at once or, when the ribbon doesn't exist yet, waits on
 * ComponentManager.ItemInitialized and makes it from the first event that finds the ribbon.
 * CreateTab picks light or dark icons from the colour theme and builds three panels of large
 * buttons, which it registers in a VelberexRibbonTools that holds them disabled. It then enables
 * them at once if the engine already reported ready. ToImageSource turns each resource bitmap into
 * a frozen WPF image through a PNG memory stream.
 */
using System.Drawing;
using System.IO;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using Autodesk.Windows;
using AutoCAD.Handlers;
using AutoCAD.Properties;

namespace AutoCAD
{
    /// <summary>
    /// Adds the VelbeRex tab to AutoCAD's ribbon: panels Download, Upload and Settings with a button
    /// per command. AutoCAD creates its ribbon only once it is shown, so the tab is built then.
    /// </summary>
    public class VelberexRibbonBuilder
    {
        /// <summary>
        /// Id given to the tab when it is added to the ribbon.
        /// </summary>
        private const string TabId = "VELBEREX_TAB";

        /// <summary>
        /// Null until the tab is built.
        /// </summary>
        public VelberexRibbonTools mXMLTools;

        /// <summary>
        /// Called after the engine has started, so the ready signal can come before or after the
        /// tab exists; CreateTab handles the first order itself.
        /// </summary>
        public void Build()
        {
            if (ComponentManager.Ribbon != null)
            {
                CreateTab();
            }
            else
            {
                ComponentManager.ItemInitialized += ComponentManager_ItemInitialized;
            }
        }

        private void ComponentManager_ItemInitialized(object sender, RibbonItemEventArgs e)
        {
            // Raised for every ribbon item AutoCAD creates; the first one that finds the ribbon
            // builds the tab.
            if (ComponentManager.Ribbon != null)
            {
                // Unsubscribing before CreateTab stops later item events from adding a second tab.
                ComponentManager.ItemInitialized -= ComponentManager_ItemInitialized;
                CreateTab();
            }
        }

        private void CreateTab()
        {
            VelberexRibbonTools tools = new VelberexRibbonTools();
            // One handler serves every button; each button's CommandParameter tells it which
            // command to send.
            CommandHandler handler = new CommandHandler();
            // COLORTHEME is 0 for AutoCAD's dark theme and 1 for the light one.
            bool light = System.Convert.ToInt32(Autodesk.AutoCAD.ApplicationServices.Core.Application.GetSystemVariable("COLORTHEME")) == 1;

            RibbonTab tab = new RibbonTab
            {
                Title = Resources.VelbeRexName,
                Id = TabId
            };

            // Download gets two buttons, Upload one and Settings two, five in all, each with a 1x
            // and a 2x icon for the current theme.
            tab.Panels.Add(CreatePanel(Resources.PanelDownloadName,
                CreateButton(tools, handler, "BACDownloadFiles ", Resources.DownloadFilesCommandName, Resources.DownloadFilesCommandTooltip,
                    light ? Resources.LIGHT_DL_Files : Resources.DARK_DL_Files, light ? Resources.LIGHT_DL_Files_2x : Resources.DARK_DL_Files_2x),
                CreateButton(tools, handler, "BACDownloadObjects ", Resources.DownloadObjectCommandName, Resources.DownloadObjectCommandTooltip,
                    light ? Resources.LIGHT_DL_obj : Resources.DARK_DL_obj, light ? Resources.LIGHT_DL_obj_2x : Resources.DARK_DL_obj_2x)));

            tab.Panels.Add(CreatePanel(Resources.PanelUploadName,
                CreateButton(tools, handler, "BACUpload ", Resources.UploadObjectCommandName, Resources.UploadObjectCommandTooltip,
                    light ? Resources.LIGHT_SH_Obj : Resources.DARK_SH_Obj, light ? Resources.LIGHT_SH_Obj_2x : Resources.DARK_SH_Obj_2x)));

            tab.Panels.Add(CreatePanel(Resources.PanelSettingsName,
                CreateButton(tools, handler, "BACSettings ", Resources.SettingsCommandName, Resources.SettingsCommandTooltip,
                    light ? Resources.LIGHT_GE_Set : Resources.DARK_GE_Set, light ? Resources.LIGHT_GE_Set_2x : Resources.DARK_GE_Set_2x),
                CreateButton(tools, handler, "BACShowDrasanix ", Resources.ShowBacEngineCommandName, Resources.ShowBacEngineCommandTooltip,
                    light ? Resources.LIGHT_GE_Dis : Resources.DARK_GE_Dis, light ? Resources.LIGHT_GE_Dis_2x : Resources.DARK_GE_Dis_2x)));

            ComponentManager.Ribbon.Tabs.Add(tab);

            mXMLTools = tools;

            // The engine may have reported ready before the ribbon existed.
            BACEngine engine = AutoCAD.Instance?.mBACEngine;

            // With a null Instance, engine or callback, or an engine not ready yet, the buttons
            // stay disabled here.
            if (engine?.mCB != null && engine.mCB.IsBacEngineReady())
            {
                mXMLTools.InitializeButtonStates();
            }
        }

        /// <summary>
        /// Buttons go into the panel in argument order; with none, the panel is empty.
        /// </summary>
        private static RibbonPanel CreatePanel(string title, params RibbonButton[] buttons)
        {
            RibbonPanelSource source = new RibbonPanelSource
            {
                Title = title
            };

            foreach (RibbonButton button in buttons)
            {
                source.Items.Add(button);
            }

            return new RibbonPanel
            {
                Source = source
            };
        }

        /// <summary>
        /// The button sends its command, with the space that ends it, to the command line.
        /// </summary>
        private static RibbonButton CreateButton(VelberexRibbonTools tools, CommandHandler handler, string command,
            string text, string tooltip, Bitmap image, Bitmap largeImage)
        {
            // Image gets the 1x bitmap and LargeImage the 2x one.
            RibbonButton button = new RibbonButton
            {
                Text = text,
                ToolTip = tooltip,
                ShowText = true,
                ShowImage = true,
                Image = ToImageSource(image),
                LargeImage = ToImageSource(largeImage),
                Size = RibbonItemSize.Large,
                Orientation = Orientation.Vertical,
                CommandHandler = handler,
                CommandParameter = command
            };

            // Registering disables the button straight away.
            tools.AddButton(button);

            return button;
        }

        private static ImageSource ToImageSource(Bitmap bitmap)
        {
            // A missing bitmap gives a button without an image instead of an exception.
            if (bitmap == null)
            {
                return null;
            }

            using (MemoryStream stream = new MemoryStream())
            {
                bitmap.Save(stream, System.Drawing.Imaging.ImageFormat.Png);
                // Saving leaves the position at the end; without rewinding, the decoder would read
                // nothing.
                stream.Position = 0;

                BitmapImage image = new BitmapImage();
                image.BeginInit();
                // OnLoad reads the whole stream now, so it can be closed.
                image.CacheOption = BitmapCacheOption.OnLoad;
                image.StreamSource = stream;
                image.EndInit();
                // Freezing makes the image read-only, so WPF can share it across threads.
                image.Freeze();

                return image;
            }
        }
    }
}
