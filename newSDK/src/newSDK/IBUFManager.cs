/*
 * Declares the folder-upload manager contract and the two scan modes, which ScanFolderAsync
 * dispatches. One mode discovers models recursively through GetBundlesFromFiles; the other makes
 * one object per subfolder through GetBundlesFromFolders.
 */
using System.Collections.Generic;
using VelbeRex.Core.Domain.SmartDownload;
using System.Collections.ObjectModel;
using VelbeRex.Common;

namespace newSDK
{
    public enum ModeBUF { OnlyRecursiveModels, AllMediaFromStructuredFolders }

    public interface IBUFManager
    {
        void ScanFolderAsync(string path, ModeBUF inputModeBUF, bool canAddIDs);
        ObservableCollection<BimObjectBUFResult> Results { get; }
        /// <summary>
        /// The ref list passed here is the one BUFManager resets at the start of each run.
        /// </summary>
        List<SMModel> ScanModels(SMBundleV4 bundle, string path, BimObjectBUFResult result, ref List<string> ignoredNewerModels);
        void GetBundlesFromFiles(string path, ref List<SMBundleV4> bundles, ref List<string> objectsPaths, ref List<string> ignoredNewerModels);
        void GetBundlesFromFolders(string[] objectsFromFolders, ref List<SMBundleV4> bundles, ref List<string> objectsPaths);
        void InsertVelbeRexIds(BundleResponse response, string path, BimObjectBUFResult result);
    }
}
