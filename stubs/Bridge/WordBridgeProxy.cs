// Stand-in for the maker's bridge library (TALDARENOfficeBridgeLibrary): the calls Word makes to the
// practice server, done on the store (Store.cs).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace TALDARENOfficeBridgeLibrary
{
    public enum CheckinCheckoutResult { Success, NoResponse, CouldntLock, NotCheckedOut, StaleData, CantCheckoutSecurity, AlreadyCheckedOut }

    public enum RecommendationFilingResult { Success, NoResponse }

    public class AddinCostObject
    {
        public TimeSpan OpenedDuration { get; set; }
        public string Narration { get; set; }
        public int DocumentID { get; set; }
        public int MatterID { get; set; }
    }

    /// <summary>A place to file into: a matter's info id and one of its folders.</summary>
    public class Recommendation
    {
        public int InfoId { get; set; }
        public int FolderId { get; set; }
    }

    public class WordBridgeProxy
    {
        /// <summary>Throws when the server is not running; a missing key gives "".</summary>
        public string GetConfigValue(string key)
        {
            return Store.Read("settings.txt").Get(key);
        }

        public string TimeEntryFormatString()
        {
            return GetConfigValue("time.entry.format");
        }

        public Dictionary<int, string> GetDocumentStatuses()
        {
            return Store.Read("statuses.txt").ToDictionary(p => int.Parse(p.Key), p => p.Value);
        }

        public Tuple<string, int?> GetDocumentVersionTagAndStatus(int documentId)
        {
            var record = Store.Record(documentId);
            int status;
            return Tuple.Create(record.Get("tag"), int.TryParse(record.Get("status"), out status) ? status : (int?)null);
        }

        public CheckinCheckoutResult Checkin(int documentId, ref string filePath, string tag, string comment, int? status)
        {
            if (!Store.Running)
                return CheckinCheckoutResult.NoResponse;
            var record = Store.Record(documentId);
            if (record.Get("checkedoutby") != Environment.UserName)
                return CheckinCheckoutResult.NotCheckedOut;
            string content;
            try
            {
                content = File.ReadAllText(filePath);
            }
            catch (Exception)
            {
                return CheckinCheckoutResult.CouldntLock;
            }

            var version = record.Get("version").Split('-');
            record["version"] = version[0] + "-" + (int.Parse(version[1]) + 1);
            record["tag"] = tag ?? record.Get("tag");
            record["status"] = status.HasValue ? status.ToString() : record.Get("status");
            record["checkedoutby"] = string.Empty;
            File.WriteAllText(Store.Content(documentId, record), content);
            File.AppendAllText(Store.PathOf("documents", documentId, "history.txt"),
                string.Join("|", record["version"], record["tag"], record["status"], comment) + Environment.NewLine);
            Store.SaveRecord(documentId, record);
            return CheckinCheckoutResult.Success;
        }

        /// <summary>fileLocation is the copy the user checks out from; its version folder must be the current one.</summary>
        public CheckinCheckoutResult Checkout(int documentId, string fileLocation, ref string filePath)
        {
            if (!Store.Running)
                return CheckinCheckoutResult.NoResponse;
            var record = Store.Record(documentId);
            var holder = record.Get("checkedoutby");
            if (holder != string.Empty && holder != Environment.UserName)
                return CheckinCheckoutResult.AlreadyCheckedOut;
            var parts = fileLocation.Split('\\', '/');
            if (!Enumerable.Range(1, parts.Length - 1).Any(i => parts[i] == documentId.ToString() && parts[i - 1] == record.Get("version")))
                return CheckinCheckoutResult.StaleData;

            record["checkedoutby"] = Environment.UserName;
            Store.SaveRecord(documentId, record);
            filePath = Store.CopyOut(documentId, record, Store.PathOf("work", record["version"], documentId));
            return CheckinCheckoutResult.Success;
        }

        /// <summary>A fresh read-only copy of the current version.</summary>
        public string DownloadDocument(int documentId)
        {
            var record = Store.Record(documentId);
            var n = 1;
            while (Directory.Exists(Store.PathOf("work", record.Get("version"), documentId, n)))
                n++;
            var path = Store.CopyOut(documentId, record, Store.PathOf("work", record.Get("version"), documentId, n));
            File.SetAttributes(path, FileAttributes.ReadOnly);
            return path;
        }

        /// <summary>Adds a line documentid|matterid|seconds|narration to timeentries.txt.</summary>
        public void NewTimeEntry(AddinCostObject cost)
        {
            File.AppendAllText(Store.PathOf("timeentries.txt"), string.Join("|", cost.DocumentID, cost.MatterID,
                (long)cost.OpenedDuration.TotalSeconds, cost.Narration) + Environment.NewLine);
        }

        /// <summary>The matter's info id, or -1 when no matter has that number.</summary>
        public int GetMatterInfoId(string matterNumber)
        {
            if (!Store.Running)
                return -1;
            return Store.Read("matters.txt").Where(p => p.Value == matterNumber).Select(p => int.Parse(p.Key)).DefaultIfEmpty(-1).First();
        }

        /// <summary>key is "infoid|folderid"; null when the matter is unknown.</summary>
        public Recommendation GetRecommendation(string key)
        {
            var ids = key.Split('|');
            return GetBestRecommendation(int.Parse(ids[0]), int.Parse(ids[1])).FirstOrDefault();
        }

        public List<Recommendation> GetBestRecommendation(int infoId, int folderId)
        {
            var recommendations = new List<Recommendation>();
            if (Store.HasMatter(infoId))
                recommendations.Add(new Recommendation { InfoId = infoId, FolderId = folderId });
            return recommendations;
        }

        public RecommendationFilingResult AcceptRecommendation(ref string fileName, Recommendation recommendation)
        {
            return FileDocument(ref fileName, recommendation, Path.GetFileName(fileName));
        }

        /// <summary>
        /// Files the file as a new document named name (version 1-0) in the recommended matter and folder,
        /// checked out to this user; fileName becomes its editable copy.
        /// </summary>
        internal static RecommendationFilingResult FileDocument(ref string fileName, Recommendation recommendation, string name)
        {
            if (recommendation == null || !Store.HasMatter(recommendation.InfoId))
                return RecommendationFilingResult.NoResponse;
            var documentId = Directory.GetFiles(Store.PathOf("documents"), "*.txt")
                .Select(f => int.Parse(Path.GetFileNameWithoutExtension(f))).DefaultIfEmpty(0).Max() + 1;
            var record = new Dictionary<string, string>
            {
                { "name", name }, { "infoid", recommendation.InfoId.ToString() }, { "folderid", recommendation.FolderId.ToString() },
                { "version", "1-0" }, { "tag", string.Empty }, { "status", string.Empty }, { "checkedoutby", Environment.UserName }
            };
            Directory.CreateDirectory(Store.PathOf("documents", documentId));
            File.Copy(fileName, Store.Content(documentId, record));
            Store.SaveRecord(documentId, record);
            fileName = Store.CopyOut(documentId, record, Store.PathOf("work", "1-0", documentId));
            return RecommendationFilingResult.Success;
        }
    }
}
