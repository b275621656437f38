/*
 * Model of the project file stored as indented JSON, holding test points, binaries, notes and an
 * image, plus static state for the open file, the selected test point and the binary pending
 * deletion. Assigning CurrentFile pushes change notices to CurrentState so bound views refresh.
 * The Name, Notes and Image setters clear isSaved, and Read and Save set it back to true, so the
 * flag tracks edits made since the last load or save.
 */
using ECUTesterSoftware.Data;
using ECUTesterSoftware.Files.Internal;
using ECUTesterSoftware.I18N;
using Newtonsoft.Json;
using System.Collections.Generic;
using System.IO;
using System.Windows;

namespace ECUTesterSoftware.Files
{
    public class Esa2File
    {
        private static Esa2File _esa2File;

        [JsonIgnore]
        public bool isSaved = true;
        [JsonIgnore]
        private string _path;
        [JsonIgnore]
        private string _name;
        private string _notes;
        [JsonIgnore]
        public byte[] _image;

        public static bool AutomaticNextPoint { get; set;  }

        public static TestPoint CurrentTestPoint { get; set;  }

        #region Events

        public static Esa2File CurrentFile
        {
            get => _esa2File;
            set
            {
                _esa2File = value;
                CurrentState.State.NotifyPropertyChanged("CurrentFile");
                CurrentState.State.NotifyPropertyChanged("CurrentFileName");
                CurrentState.State.NotifyPropertyChanged("IsFileOpenVisibility");
                CurrentState.State.NotifyPropertyChanged("IsFileNotOpenVisibility");
            }
        }

        #endregion

        #region Properties

        public List<BinaryFile> Binaries { get; set; } = new List<BinaryFile>();
        public List<TestPoint> TestPoints { get; set; } = new List<TestPoint>();

        public string Path { get => _path;
            set
            {
                _path = value;
            }
        }

        public string Name
        {
            get => _name;
            set
            {
                _name = value;
                isSaved = false;
            }
        }

        public string Notes
        {
            get => _notes;
            set
            {
                _notes = value;
                isSaved = false;
            }
        }

        public byte[] Image { get => _image;
            set
            {
                _image = value;
                isSaved = false;
            }
        }

        #endregion

        public Esa2File(string path)
        {
            Path = path;
        }

        #region Next

        public static BinaryFile DeletingBinary { get; set; }
        /// <summary>
        /// Moves CurrentTestPoint one entry forward and leaves it unchanged at the last entry; with
        /// none selected it takes the first entry, which requires a non-empty list.
        /// </summary>
        public static void NextTestPoint()
        {
            if (CurrentFile == null) return;

            if (CurrentTestPoint != null)
            {
                // A point missing from the list gives -1, so the next index is 0 and selection
                // restarts at the first entry.
                var nowindex = CurrentFile.TestPoints.IndexOf(CurrentTestPoint);
                if (CurrentFile.TestPoints.Count > nowindex + 1)
                {
                    CurrentTestPoint = CurrentFile.TestPoints[nowindex + 1];
                    return;
                }
            }
            else
            {
                CurrentTestPoint = CurrentFile.TestPoints[0];
            }
        }


        #endregion

        public static Esa2File Read(string path)
        {
            var esa2 = JsonConvert.DeserializeObject<Esa2File>(File.ReadAllText(path));
            if (esa2 != null)
            {
                esa2.Path = path;
                // Deserializing runs the setters that clear isSaved, so the flag is reset after
                // loading; Path is overwritten with the path that was actually read.
                esa2.isSaved = true;
            }
            return esa2;
        }

        public void Save()
        {
            var serialized = JsonConvert.SerializeObject(this, Formatting.Indented);
            File.WriteAllText(Path, serialized);
            // Set only after the write returns, so a failed write leaves the file marked unsaved.
            isSaved = true;
        }

    }
}
