// Stand-in for the movie engine, which renders and plays the three tracks and writes the movie
// file. It is a renderer and is not rebuilt here: this adapter keeps the bound tracks, answers
// their duration, gives a blank frame as a sample, and exports the edit list of the tracks as
// text, reporting progress once a second of movie time.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Threading;
using Calvirel.BrabeLor.Models;

namespace Calvirel.BrabeLor.MovieEngine.Movie
{
    /// <summary>
    /// The file options of an export.
    /// </summary>
    public enum ExportFileOption
    {
        Default = 0
    }

    /// <summary>
    /// The progress of an export.
    /// </summary>
    public class ExportProgressEventArgs : EventArgs
    {
        public ExportProgressEventArgs(string name, TimeSpan currentPosition, TimeSpan duration)
        {
            Name = name;
            CurrentPosition = currentPosition;
            Duration = duration;
        }

        /// <summary>
        /// The destination file.
        /// </summary>
        public string Name { get; private set; }

        public TimeSpan CurrentPosition { get; private set; }

        public TimeSpan Duration { get; private set; }
    }

    /// <summary>
    /// Handles the progress of an export.
    /// </summary>
    public delegate void ExportProgressEventHandler(ExportProgressEventArgs args);

    /// <summary>
    /// Handles the end of a move of the play position.
    /// </summary>
    public delegate void GoToCompletedEventHandler(TimeSpan position);

    /// <summary>
    /// Binds the timeline's tracks to the movie engine.
    /// </summary>
    public class MovieAdapter
    {
        private const int ProgressIntervalMilliseconds = 5;
        private static readonly string[] TrackNames = { "Videos", "Graphics", "Musics" };
        private static readonly ObservableCollection<IMovieElement> NoElements = new ObservableCollection<IMovieElement>();

        private readonly object m_exportLock = new object();
        private ObservableCollection<IMovieElement> m_videos;
        private ObservableCollection<IMovieElement> m_graphics;
        private ObservableCollection<IMovieElement> m_musics;
        private bool m_isExporting;
        private bool m_isExportCancelled;

        public event ExportProgressEventHandler ExportProgressChanged;
        public event GoToCompletedEventHandler GoToCompleted;

        public ObservableCollection<IMovieElement> Videos
        {
            set { m_videos = value; }
        }

        public ObservableCollection<IMovieElement> Graphics
        {
            set { m_graphics = value; }
        }

        public ObservableCollection<IMovieElement> Musics
        {
            set { m_musics = value; }
        }

        public string Name { get; set; }

        public TimeSpan CurrentPosition { get; private set; }

        /// <summary>
        /// The latest end of an element over the three bound tracks.
        /// </summary>
        public TimeSpan Duration
        {
            get
            {
                TimeSpan duration = TimeSpan.Zero;
                foreach (IMovieElement element in Tracks().SelectMany(track => track))
                {
                    TimeSpan end = element.ReferenceStartTime + element.Duration;
                    if (end > duration)
                    {
                        duration = end;
                    }
                }
                return duration;
            }
        }

        public void GoTo(TimeSpan position)
        {
            CurrentPosition = position;
            if (GoToCompleted != null)
            {
                GoToCompleted(position);
            }
        }

        /// <summary>
        /// Without a renderer every sample is the HBITMAP of a blank 80x60 frame.
        /// </summary>
        public IntPtr GetSampleAt(TimeSpan position)
        {
            using (Bitmap frame = new Bitmap(80, 60))
            {
                return frame.GetHbitmap();
            }
        }

        /// <summary>
        /// Nothing to redraw without a renderer.
        /// </summary>
        public void UpdateElement(IMovieElement element)
        {
        }

        /// <summary>
        /// Writes the edit list to the file on a background thread, then reports progress once a
        /// second of movie time and last at the movie's end.
        /// </summary>
        public void Export(string file, ExportFileOption option)
        {
            List<string> lines = new List<string>();
            ObservableCollection<IMovieElement>[] tracks = Tracks();
            for (int i = 0; i < tracks.Length; i++)
            {
                foreach (IMovieElement element in tracks[i])
                {
                    lines.Add(string.Join("\t", TrackNames[i], element.LibraryType, element.Name,
                                          element.ReferenceStartTime, element.Duration));
                }
            }
            TimeSpan duration = Duration;
            lock (m_exportLock)
            {
                m_isExporting = true;
                m_isExportCancelled = false;
            }
            Thread thread = new Thread(() => RunExport(file, lines, duration));
            thread.IsBackground = true;
            thread.Start();
        }

        /// <summary>
        /// Stops a running export before its last report; true when one was running.
        /// </summary>
        public bool CancelExport()
        {
            lock (m_exportLock)
            {
                bool wasExporting = m_isExporting;
                m_isExportCancelled = wasExporting;
                m_isExporting = false;
                return wasExporting;
            }
        }

        private void RunExport(string file, List<string> lines, TimeSpan duration)
        {
            File.WriteAllLines(file, lines);
            for (int second = 1; ; second++)
            {
                TimeSpan position = TimeSpan.FromSeconds(second);
                if (position > duration)
                {
                    position = duration;
                }
                lock (m_exportLock)
                {
                    if (m_isExportCancelled)
                    {
                        return;
                    }
                    m_isExporting = position < duration;
                }
                if (ExportProgressChanged != null)
                {
                    ExportProgressChanged(new ExportProgressEventArgs(file, position, duration));
                }
                if (position == duration)
                {
                    return;
                }
                Thread.Sleep(ProgressIntervalMilliseconds);
            }
        }

        private ObservableCollection<IMovieElement>[] Tracks()
        {
            return new[] { m_videos ?? NoElements, m_graphics ?? NoElements, m_musics ?? NoElements };
        }
    }
}
