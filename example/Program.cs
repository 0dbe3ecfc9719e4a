/*
 * Wires three tracks into the shared timeline manager and has it make a movie from the stock
 * collections. It then saves that movie under the given name, asks for an empty movie, loads the
 * saved one back, prints each track's elements and exports. Export completion arrives through the
 * ExportFinished event, so Main blocks on a reset event that the handler sets. The exit code is 1
 * when no movie is made or no export finishes within a minute, otherwise 0.
 */
using System;
using System.Threading;
using Calvirel.BrabeLor.BLL;
using Calvirel.BrabeLor.Libraries;
using Calvirel.BrabeLor.Models;

namespace Calvirel.BrabeLor.Example
{
    /// <summary>
    /// The host's part: hands the three tracks to the timeline, makes a movie from the stock
    /// collections, saves it, loads it back, prints its tracks and exports it.
    /// Arguments: movie name (default "My Movie"), export file (default "name.txt").
    /// </summary>
    public static class Program
    {
        public static int Main(string[] args)
        {
            string movieName = (args.Length > 0) ? args[0] : "My Movie";
            // No arguments give "My Movie" and "My Movie.txt"; a single argument "Trip" gives the
            // movie "Trip" and the file "Trip.txt".
            string exportFile = (args.Length > 1) ? args[1] : movieName + ".txt";

            TimelineLibraryManager timeline = TimelineLibraryManager.GetInstance();
            ITimeLineLibrary clips = new VideoTimeLineLibrary();
            ITimeLineLibrary graphics = new TimeLineLibrary();
            ITimeLineLibrary sounds = new TimeLineLibrary();
            timeline.ClipsLibrary = clips;
            timeline.GraphicsLibrary = graphics;
            timeline.SoundLibrary = sounds;

            // Starts unsignaled; only the ExportFinished handler below sets it, which releases the
            // wait at the end of Main.
            ManualResetEvent exported = new ManualResetEvent(false);
            timeline.MovieLoaded += (succeeded, name) => Console.WriteLine("Loaded \"{0}\": {1}", name, succeeded);
            timeline.ExportFinished += file =>
            {
                Console.WriteLine("Export finished: {0}", file);
                exported.Set();
            };
            timeline.OnNoValidClips += () => Console.WriteLine("No stock clip is long enough to make a movie.");

            if (!timeline.CreateMyMovie())
            {
                return 1;
            }
            timeline.SaveMovie(movieName);
            timeline.CreateEmptyMovie();
            timeline.LoadMovie(movieName);

            PrintTrack("Clips", clips);
            PrintTrack("Graphics", graphics);
            PrintTrack("Sound", sounds);

            Console.WriteLine("Exporting {0} of movie to {1}", timeline.GetDuration(), exportFile);
            timeline.ExportToFile(exportFile, 0);
            // Waits at most one minute for the export event; a timeout gives exit code 1 even
            // though the export call itself returned.
            return exported.WaitOne(TimeSpan.FromMinutes(1)) ? 0 : 1;
        }

        private static void PrintTrack(string title, ITimeLineLibrary track)
        {
            Console.WriteLine("{0}:", title);
            foreach (IMovieElement element in track.Items)
            {
                // Pads the type to 30 and the name to 15 characters; times show only minutes,
                // seconds and milliseconds, so 1.5 s prints 00:01.500 and any hours drop out.
                Console.WriteLine("  {0,-30} {1,-15} start {2:mm\\:ss\\.fff}  duration {3:mm\\:ss\\.fff}",
                                  element.LibraryType, element.Name, element.ReferenceStartTime, element.Duration);
            }
        }
    }
}
