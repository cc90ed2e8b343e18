using System;
using Autodesk.Revit.DB;

namespace VelbeRex.Revit.Addin.Tools
{
    /// <summary>
    /// A Revit transaction under the add-in's name. In silent mode, used for background and UI
    /// refresh work, its warnings are deleted so that no warning dialog stops the work; otherwise
    /// Revit shows them to the user as usual.
    /// </summary>
    public class BACTransaction : IDisposable
    {
        private Transaction mTransaction;
        private bool mSilentMode;

        public BACTransaction(Document inDocument, string inName, bool inSilentMode = false)
        {
            mTransaction = new Transaction(inDocument, inName);
            mSilentMode = inSilentMode;
        }

        public TransactionStatus Start()
        {
            TransactionStatus status = mTransaction.Start();
            if (mSilentMode)
            {
                FailureHandlingOptions options = mTransaction.GetFailureHandlingOptions();
                options.SetFailuresPreprocessor(new HidePasteDuplicateTypesPreprocessor());
                mTransaction.SetFailureHandlingOptions(options);
            }
            return status;
        }

        public TransactionStatus Commit()
        {
            return mTransaction.Commit();
        }

        public TransactionStatus RollBack()
        {
            return mTransaction.RollBack();
        }

        /// <summary>
        /// A transaction neither committed nor rolled back is rolled back by Revit here.
        /// </summary>
        public void Dispose()
        {
            mTransaction.Dispose();
        }
    }
}
