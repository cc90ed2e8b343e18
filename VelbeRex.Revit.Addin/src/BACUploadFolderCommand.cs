/*
 * Defines two commands that both show the shared mWindowBUF window and start it, differing only in
 * the ModeBUF they pass: OnlyRecursiveModels or AllMediaFromStructuredFolders. Both availability
 * checks need the plugin initialised, the user connected and internet reachable, and only the
 * first also needs the sCmdUploadFolder enable state. Neither reads the active document or the
 * selection, so both can run with no document open. Their BACExecute ignores uiApp and returns
 * Succeeded.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.Attributes;
using Autodesk.Revit.UI;
using newSDK;

namespace VelbeRex.Revit.Addin
{
	/// <summary>
	/// NeedSynchrone returns false for this command itself, while its Availability class returns
	/// true.
	/// </summary>
	[Transaction(TransactionMode.Manual)]
	internal class BACUploadFolderCommand : BACCommandeBase
	{
		//--------------------------------------------------------------------------------
		public override bool NeedSynchrone()
		{ 
			return false;
		}

		//--------------------------------------------------------------------------------
		public class Availability : BACAvailabilityBase
		{
			//--------------------------------------------------------------------------------
			public override bool NeedSynchrone()
			{
				return true;
			}

			//--------------------------------------------------------------------------------
			public override bool BACIsCommandAvailable(UIApplication a, CategorySet b)
            {
                if (ExternalApplication.sPluginInitialised == false)
                    return false;
                if (ExternalApplication.GetCommandEnableState(ExternalApplication.sIsUserConnected) == false)
                    return false;

                // The flag checks run first, so IsInternetAvailable is reached only when the
                // plugin is initialised and the user is connected.
                if (!GlobalApplication.IsInternetAvailable())
                    return false;
                if (ExternalApplication.GetCommandEnableState(ExternalApplication.sCmdUploadFolder) == false)
                    return false;

                return true;
            }
        }

		//--------------------------------------------------------------------------------
		public override Result BACExecute(Autodesk.Revit.UI.UIApplication uiApp)
		{
			// The window is shown before StartBUF begins the run, and both commands drive this one
			// window instance.
			ExternalApplication.mWindowBUF.Show();
            ExternalApplication.mWindowBUF.StartBUF(ModeBUF.OnlyRecursiveModels);
			return Result.Succeeded;
		}
	}

	/// <summary>
	/// This command has the same shape as BACUploadFolderCommand, but its availability skips the
	/// command-specific enable state, so only initialisation, connection and internet gate it.
	/// </summary>
	[Transaction(TransactionMode.Manual)]
	internal class BACBUFUploadFolderCommand : BACCommandeBase
	{
		//--------------------------------------------------------------------------------
		public override bool NeedSynchrone()
		{ 
			return false;
		}
		//--------------------------------------------------------------------------------
		public class Availability : BACAvailabilityBase
		{
			//--------------------------------------------------------------------------------
			public override bool NeedSynchrone()
			{
				return true;
			}

			//--------------------------------------------------------------------------------
			public override bool BACIsCommandAvailable(UIApplication a, CategorySet b)
            {
                if (ExternalApplication.sPluginInitialised == false)
                    return false;
                if (ExternalApplication.GetCommandEnableState(ExternalApplication.sIsUserConnected) == false)
                    return false;

                if (!GlobalApplication.IsInternetAvailable())
                    return false;

                return true;
            }
        }

		//--------------------------------------------------------------------------------
		public override Result BACExecute(Autodesk.Revit.UI.UIApplication uiApp)
		{
			ExternalApplication.mWindowBUF.Show();
            ExternalApplication.mWindowBUF.StartBUF(ModeBUF.AllMediaFromStructuredFolders);
			return Result.Succeeded;
		}
	}
}
