/*
 * Routes ribbon button clicks into AutoCAD. CanExecute always returns true, and a parameter that
 * is not a RibbonButton is ignored.
 */
using System;
using System.Windows.Input;
using Autodesk.AutoCAD.ApplicationServices.Core;
using Autodesk.Windows;

namespace AutoCAD.Handlers {
    public class CommandHandler : ICommand
    {
        public event EventHandler CanExecuteChanged;

        public bool CanExecute(object parameter)
        {
            return true;
        }

        public void Execute(object parameter)
        {
            RibbonButton button = parameter as RibbonButton;

            if (button != null)
            {
                // The button's CommandParameter string is queued on the active document, which
                // activates the document and echoes the command.
                Application.DocumentManager.MdiActiveDocument.SendStringToExecute((string)button.CommandParameter, true, false, true);
            }
        }
    }
}
