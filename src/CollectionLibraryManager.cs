/*
 * Reads stock media from a catalog XML file in the content folder and keeps one observable
 * collection per library name, all held by a lazily created shared instance. A library has to be
 * initialized before GetLibraryItems returns it; until then that call returns null. Each
 * InitilizeLibrary call reads the whole catalog file again and replaces that library's collection,
 * with CreateItem choosing the item class from each entry's Type attribute. Changing ContentFolder
 * drops every loaded collection, so they must be initialized again from the new folder.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Media.Imaging;
using System.Xml.Linq;
using Calvirel.BrabeLor.Models;

namespace Calvirel.BrabeLor.BLL
{
    /// <summary>
    /// The stock collections, read library by library from Collections.xml in the content folder.
    /// </summary>
    public class CollectionLibraryManager
    {
        private const string CatalogFileName = "Collections.xml";

        /// <summary>
        /// Created by the first GetInstance call and reused after that.
        /// </summary>
        private static CollectionLibraryManager m_manager;
        private readonly Dictionary<LibraryName, ObservableCollection<ILibraryItem>> m_libraries =
            new Dictionary<LibraryName, ObservableCollection<ILibraryItem>>();
        /// <summary>
        /// Defaults to a Content folder under the application's base directory.
        /// </summary>
        private string m_contentFolder = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Content");

        private CollectionLibraryManager()
        {
        }

        public static CollectionLibraryManager GetInstance()
        {
            if (m_manager == null)
            {
                m_manager = new CollectionLibraryManager();
            }
            return m_manager;
        }

        /// <summary>
        /// The folder of the catalog and its media; setting it forgets the loaded libraries.
        /// </summary>
        public string ContentFolder
        {
            get { return m_contentFolder; }
            set
            {
                m_contentFolder = value;
                m_libraries.Clear();
            }
        }

        public bool IsLibraryInitialized(LibraryName library)
        {
            return m_libraries.ContainsKey(library);
        }

        /// <summary>
        /// Reads the library's entries from the catalog, their paths resolved against the content
        /// folder.
        /// </summary>
        public void InitilizeLibrary(LibraryName library)
        {
            // A missing or malformed catalog makes this throw, and the libraries loaded earlier
            // stay as they were.
            XDocument catalog = XDocument.Load(Path.Combine(m_contentFolder, CatalogFileName));
            // Keeps every Library element whose Name attribute equals the enum member's name, such
            // as Name="AUDIO"; items of several matching elements are joined, and no match gives
            // an empty collection that still counts as initialized.
            IEnumerable<XElement> entries = catalog.Root.Elements("Library")
                .Where(element => (string)element.Attribute("Name") == library.ToString())
                .Elements("Item");
            // Stores a new collection object, so anyone holding the old collection does not see
            // the reloaded items.
            m_libraries[library] = new ObservableCollection<ILibraryItem>(entries.Select(CreateItem));
        }

        public ObservableCollection<ILibraryItem> GetLibraryItems(LibraryName library)
        {
            ObservableCollection<ILibraryItem> items;
            // Leaves items null when the library has not been initialized, and that null is
            // returned.
            m_libraries.TryGetValue(library, out items);
            return items;
        }

        /// <summary>
        /// Sets the thumbnail of the loaded library's items of that name.
        /// </summary>
        public void RefreshItemThunmnail(LibraryName library, string name, BitmapSource thumbnail)
        {
            ObservableCollection<ILibraryItem> items;
            if (m_libraries.TryGetValue(library, out items))
            {
                // Every loaded item with that name gets the thumbnail, not just the first; a
                // library that is not loaded is ignored.
                foreach (ILibraryItem item in items.Where(item => item.Name == name))
                {
                    item.ThumbNail = thumbnail;
                }
            }
        }

        private ILibraryItem CreateItem(XElement entry)
        {
            // The Type attribute must spell a LibraryName member exactly; a missing attribute or
            // an unknown name makes Enum.Parse throw.
            LibraryName type = (LibraryName)Enum.Parse(typeof(LibraryName), (string)entry.Attribute("Type"));
            // Path.Combine resolves a relative Path attribute against the content folder, but an
            // absolute one replaces the folder.
            string path = Path.Combine(m_contentFolder, (string)entry.Attribute("Path"));
            string name = (string)entry.Attribute("Name");
            string description = (string)entry.Attribute("Description") ?? string.Empty;
            // Start and Stop are seconds, fractions allowed, and default to zero; Start="2.5" with
            // Stop="10" gives a duration of 7.5 s once the item is placed on the timeline.
            TimeSpan start = TimeSpan.FromSeconds((double?)entry.Attribute("Start") ?? 0);
            TimeSpan stop = TimeSpan.FromSeconds((double?)entry.Attribute("Stop") ?? 0);
            // Every item gets a new Guid on each load, so reinitializing a library changes all its
            // IDs.
            switch (type)
            {
                case LibraryName.AUDIO:
                    return new MusicItem(Guid.NewGuid(), path, name, description, start, stop, null, type, SourceType.COLLECTION);
                case LibraryName.PHOTO:
                    // GraphicItem fixes its own library type to PHOTO, so type is not passed here.
                    GraphicItem graphic = new GraphicItem(Guid.NewGuid(), path, name, description, start, stop, null,
                                                          SourceType.COLLECTION, string.Empty);
                    // An entry without a TextType attribute takes no text.
                    graphic.TextType = (entry.Attribute("TextType") == null)
                        ? TextSupportType.NO_SUPPORT_TEXT
                        : (TextSupportType)Enum.Parse(typeof(TextSupportType), (string)entry.Attribute("TextType"));
                    graphic.SupportedAreas = new List<Rect>();
                    return graphic;
                // These four types become TitleItem, each with an empty list of areas.
                case LibraryName.REMOTE_VIDEO:
                case LibraryName.ACTIVITY_FOUNDATION:
                case LibraryName.TITLE:
                case LibraryName.CREDIT:
                    return new TitleItem(Guid.NewGuid(), path, name, description, start, stop, null, type, new List<Rect>(),
                                         SourceType.COLLECTION, string.Empty);
                // All other types, VIDEO among them, become ClipItem with an empty tag.
                default:
                    return new ClipItem(Guid.NewGuid(), path, name, description, start, stop, null, type,
                                        SourceType.COLLECTION, string.Empty);
            }
        }
    }
}
