// A builder application's part: it creates a LibraryAgent for its builder, takes the request
// template, lists the files for a model and fetches the first one.
//   mono BuilderExample.exe [BUILDER] [MODEL]
using System;
using BRILARIA.Librarian;

static class Program
{
    /// <summary>
    /// Builds a request document holding a single request for the builder, model and source, with
    /// RequiresLogin always false; the values are placed into the XML exactly as given.
    /// </summary>
    static string Request(string builder, string model, string source)
    {
        return "<LibrarianFileRequests><Builder>" + builder + "</Builder><LibrarianFileRequest>" +
            "<Source>" + source + "</Source><Model>" + model + "</Model><RequiresLogin>false</RequiresLogin>" +
            "</LibrarianFileRequest></LibrarianFileRequests>";
    }

    static int Main(string[] args)
    {
        // With no arguments the example runs for builder RTUBuilder and model RT100; one argument
        // sets only the builder.
        var builder = args.Length > 0 ? args[0] : "RTUBuilder";
        var model = args.Length > 1 ? args[1] : "RT100";
        // The using block disposes the agent on every exit path, including the early return of 1.
        using (var agent = new LibraryAgent(builder))
        {
            Console.WriteLine("Request template:");
            Console.WriteLine(agent.GetBlankXML());

            Console.WriteLine("Files for " + model + ":");
            FileList first = null;
            foreach (FileList file in agent.GetAvailableFiles(Request(builder, model, "")))
            {
                Console.WriteLine("  " + file.FileName + " - " + file.Title + ": " + file.Description);
                // Keeps the first file listed, since ?? leaves an earlier value in place.
                first = first ?? file;
            }
            // Exit code 1 means the model listed no files, so nothing is fetched.
            if (first == null)
            {
                return 1;
            }

            // The request names the first file as its source; each local path returned is printed.
            foreach (var path in agent.GetFile(Request(builder, model, first.FileName)))
            {
                Console.WriteLine("Fetched: " + path);
            }

            // The blank template is sent as a request and its exception is printed, so the exit
            // code stays 0.
            try
            {
                agent.GetFile(agent.GetBlankXML());
            }
            catch (Exception ex)
            {
                Console.WriteLine("Empty request refused: " + ex.Message);
            }
        }
        return 0;
    }
}
