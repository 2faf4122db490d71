using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Xml.Linq;

namespace ReaderStartV3.Classes
{
    /// <summary>
    /// The update check: the IDs and versions published as UpdateEventClass (the program's own, the reader's firmware, Linux and apps)
    /// against the entries of the update index at UpdateClass.RootURL
    /// </summary>
    public class UpdateCheckClass
    {
        #region Const
        /// <summary>
        /// The update index at UpdateClass.RootURL: &lt;Updates&gt; with an &lt;Update&gt; of UpdateClass's fields for each file
        /// </summary>
        public const string IndexFile = "Updates.xml";
        #endregion

        #region Field
        private readonly List<UpdateEventClass> _published = new List<UpdateEventClass>();
        #endregion

        #region Methods

        /// <summary>
        /// Keeps a published ID and version, in place of the one of the same ID and name
        /// </summary>
        public void Add(UpdateEventClass updateEvent)
        {
            _published.RemoveAll(c => c.ID == updateEvent.ID && c.Name == updateEvent.Name);
            _published.Add(updateEvent);
        }

        /// <summary>
        /// Forgets the reader's IDs and versions; the program's own stays
        /// </summary>
        public void RemoveReader()
        {
            _published.RemoveAll(c => c.ID != UpdateEventClass.ReaderStartUUID);
        }

        /// <summary>
        /// Reads the update index and fills the lists with each entry newer than the published version of its ID and type: the program's
        /// own into perReaderStart, the reader's into perReader. Returns whether any entry is newer
        /// </summary>
        public async Task<bool> CheckTask(ICollection<UpdateClass> perReaderStart, ICollection<UpdateClass> perReader)
        {
            var index = await Task.Run(() => XDocument.Load(UpdateClass.RootURL + IndexFile));

            perReaderStart.Clear();
            perReader.Clear();
            foreach (var element in index.Root?.Elements("Update") ?? Enumerable.Empty<XElement>())
            {
                var update = new UpdateClass((string)element.Element(nameof(UpdateClass.Name)), new VersionClass((string)element.Element(nameof(UpdateClass.Version)) ?? ""),
                    (string)element.Element(nameof(UpdateClass.File)), (long?)element.Element(nameof(UpdateClass.Size)) ?? 0, (string)element.Element(nameof(UpdateClass.SHA256)),
                    (UpdateClass.EnumUpdateType)System.Enum.Parse(typeof(UpdateClass.EnumUpdateType), (string)element.Element(nameof(UpdateClass.UpdateType))));
                update.IDs.AddRange(element.Element(nameof(UpdateClass.IDs))?.Elements("Item").Select(c => c.Value) ?? Enumerable.Empty<string>());

                var published = _published.FirstOrDefault(c => update.IDs.Contains(c.ID) && UpdateType(c) == update.UpdateType);
                if (published != null && update.Version > published.Version)
                    (update.UpdateType == UpdateClass.EnumUpdateType.ReaderStart ? perReaderStart : perReader).Add(update);
            }
            return perReaderStart.Count + perReader.Count > 0;
        }

        /// <summary>
        /// What a published ID and version is the version of: the program (ReaderStartUUID), the reader's firmware or Linux (the reader
        /// type, named "Firmware" or "Linux") or an app (its UUID)
        /// </summary>
        private static UpdateClass.EnumUpdateType UpdateType(UpdateEventClass updateEvent)
        {
            if (updateEvent.ID == UpdateEventClass.ReaderStartUUID)
                return UpdateClass.EnumUpdateType.ReaderStart;
            switch (updateEvent.Name)
            {
                case "Firmware": return UpdateClass.EnumUpdateType.Firmware;
                case "Linux": return UpdateClass.EnumUpdateType.Linux;
                default: return UpdateClass.EnumUpdateType.App;
            }
        }

        #endregion
    }
}
