// Stand-in for the maker's add-in UI library (TALDAREN.Ui.Office.AddIns.Misc): filing a document into
// the practice server through the bridge stand-in, with no filing dialog.
using System.Linq;
using TALDARENOfficeBridgeLibrary;

namespace TALDAREN.Ui.Office.AddIns.Misc
{
    public static class OfficeUtil
    {
        /// <summary>Files filePath, named by tag, into the matter's folder; filePath becomes the filed editable copy.</summary>
        public static RecommendationFilingResult File(ref string filePath, string tag, int infoId, int folderId, bool prompt)
        {
            return WordBridgeProxy.FileDocument(ref filePath, new WordBridgeProxy().GetBestRecommendation(infoId, folderId).FirstOrDefault(), tag);
        }

        /// <summary>Files into folder 0 of the matter with that number; infoId is -1 when there is none.</summary>
        public static RecommendationFilingResult File(ref string filePath, string tag, string matterNumber, bool prompt, out int infoId)
        {
            infoId = new WordBridgeProxy().GetMatterInfoId(matterNumber);
            return File(ref filePath, tag, infoId, 0, prompt);
        }
    }
}
