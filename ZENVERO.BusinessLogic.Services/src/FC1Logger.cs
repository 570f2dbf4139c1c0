/*
 * Writes structured log events to two Serilog sinks, chosen per call by FC1LoggerForWhat: a JSON
 * file logger owned by this instance and the global static Log. Begin, End and Abort keep a stack
 * of nested operation scopes. Each Begin pushes five LogContext properties and extends a
 * colon-separated correlation chain, so events logged inside a scope carry its ids. Initialize
 * must run before any write or Terminate, since the file logger is only created there. SendTo
 * later reads the log files, posts each one as a JSON array to an API endpoint and deletes the
 * files that were sent.
 */
using ZENVERO.BusinessLogic.Services.Interfaces;
using ZENVERO.BusinessLogic.Utils.Helpers;
using ZENVERO.BusinessLogic.Utils.Models.Belnovik;
using ZENVERO.BusinessLogic.Utils.Services.Belnovik.Interfaces;
using Serilog;
using Serilog.Core;
using Serilog.Events;
using Serilog.Sinks.File;
using System.IO;
using System.Net;

namespace ZENVERO.BusinessLogic.Services
{

    public class FC1Logger : IFC1Logger
    {
        private readonly ISettingsService _settingsService;
        private readonly IPluginContextService _pluginContextService;
        /// <summary>
        /// Null until Initialize; this is the target of every Elastic write.
        /// </summary>
        private Logger logger;
        private LoggerConfiguration configuration;
        /// <summary>
        /// Colon-separated chain of the open scopes' ids, outermost first; empty when no scope is
        /// open.
        /// </summary>
        private string CurrentIdFunction = "";
        /// <summary>
        /// Id of the innermost open scope only, used in the endof and abort messages.
        /// </summary>
        private string LastIdFunction = "";
        /// <summary>
        /// Stack of LogContext handles; each Begin adds exactly five, and End pops them again.
        /// </summary>
        private List<IDisposable> Props = new List<IDisposable>();


        public FC1Logger(ISettingsService settingsService, IPluginContextService pluginContextService)
        {
            _settingsService = settingsService;
            _pluginContextService = pluginContextService;
        }

        public bool IsInProgress()
        {
            return !String.IsNullOrEmpty(CurrentIdFunction);
        }

        private string GenerateIdFunction()
        {
            // The 16 GUID bytes encode to 24 Base64 characters ending in "=="; dropping the
            // padding and swapping + and / for - and _ leaves a 22-character id that is safe in
            // URLs.
            return Convert.ToBase64String(Guid.NewGuid().ToByteArray()).Replace("=", "").Replace("+", "-").Replace("/", "_");


        }

        public string Begin(string name = "", string orgaId="", string projectId="", string userId="" )
        {
            if (orgaId == null )
                orgaId = "";

            if (projectId == null)
                projectId = "";

            if (userId == null)
                userId = "";

            var idf = GenerateIdFunction();

            LastIdFunction = idf;
            
            // Nesting: with "A" open, a new id "B" makes the chain "A:B", which becomes the
            // CorrelationId.
            if (CurrentIdFunction != "")
                idf = CurrentIdFunction + ":" + idf;

            CurrentIdFunction = idf;
            // Pushed in this order and popped in reverse by CleanPropsAndVars, which assumes five
            // entries per scope.
            Props.Add(Serilog.Context.LogContext.PushProperty(("Name"), name));
            Props.Add(Serilog.Context.LogContext.PushProperty(("CorrelationId"), idf));
            Props.Add(Serilog.Context.LogContext.PushProperty(("ProjectId"), projectId));
            Props.Add(Serilog.Context.LogContext.PushProperty(("OrgaId"), orgaId));
            Props.Add(Serilog.Context.LogContext.PushProperty(("UserId"), userId));


            // The begin event goes to the file logger only, and it already carries the five new
            // properties.
            Write(FC1LoggerForWhat.Elastic, false, "beginof:" + CurrentIdFunction);




            return idf;
        }


        private void CleanPropsAndVars()
        {
            // Pops this scope's five handles, newest first as LogContext requires; a failure such
            // as an empty stack is swallowed.
            for (int i = 1; i <= 5; i++)
            {
                try
                {
                    Props.Last().Dispose();
                    Props.RemoveAt(Props.Count - 1);
                }
                catch (Exception ex)
                {

                }
            }


            // Drops the innermost id: "A:B" with LastIdFunction "B" becomes "A", and
            // LastIdFunction then becomes "A" below.
            if (!CurrentIdFunction.Contains(":"))
                CurrentIdFunction = "";
            else
                CurrentIdFunction = CurrentIdFunction.Replace(":" + LastIdFunction, "");



            if (CurrentIdFunction != "")
                LastIdFunction = CurrentIdFunction.Split(':').Last();
            else
                LastIdFunction = "";
        }

        private void CleanAllPropsAndVars()
        {
            // Unwinds every open scope at once, so an abort at any depth leaves no scope open.
            while (Props.Count > 0)
            {
                try
                {
                    Props.Last().Dispose();
                    Props.RemoveAt(Props.Count - 1);
                }
                catch (Exception ex)
                {

                }
            }
            
            CurrentIdFunction = "";
            LastIdFunction = "";
        }

        public void End()
        {

            // Resultat is pushed only around the endof event, so it does not carry over into later
            // events.
            var p1 = Serilog.Context.LogContext.PushProperty(("Resultat"), "OK");

            
            Write(FC1LoggerForWhat.Elastic, false, "endof:" + LastIdFunction);
                        
            p1.Dispose();
            // Pops only the innermost scope; outer scopes stay open.
            CleanPropsAndVars();
        }

        public void Abort()
        {

            var p1 = Serilog.Context.LogContext.PushProperty(("Resultat"), "Abort");
            Write(FC1LoggerForWhat.Elastic, true, "abort:" + LastIdFunction);
            
            p1.Dispose();
            // Unlike End, Abort closes all scopes, not just the innermost one.
            CleanAllPropsAndVars();

        }


        public void Terminate()
        {
            // Flushes the global static logger as well as this instance's file logger.
            Log.CloseAndFlush();

            logger.Dispose();
        }

        public void Initialize(string appliVersion = "")
        {
            var logPath = Path.Combine(FcPath.GetTempPath(), "Logs");
            Directory.CreateDirectory(logPath);
            // Events go to Logs.log as one JSON object per line. The file rolls every minute or on
            // reaching 1 MiB, is opened shared and is flushed to disk every 30 seconds, and rolled
            // files older than 31 days are removed. FromLogContext is what puts the scope and
            // param properties on each event.
            this.configuration = new LoggerConfiguration()
            .Enrich.FromLogContext()
           .Enrich.WithProperty("Host", appliVersion)
           .Enrich.WithProperty("Plugin", $"{_settingsService.Software}-{_settingsService.Version.ToString(3)}")
              .WriteTo.File(new Serilog.Formatting.Json.JsonFormatter(), logPath + "/Logs.log", LogEventLevel.Verbose, 1048576, null, false, true, TimeSpan.FromSeconds(30), RollingInterval.Minute, true, null, System.Text.Encoding.UTF8, null, TimeSpan.FromDays(31));
            logger = this.configuration.CreateLogger();
        }

        public void Information(FC1LoggerForWhat forWhat, string message, params string[] properties)
        {
            Write(forWhat, false, message, properties);
        }
        public void Warning(FC1LoggerForWhat forWhat, string message, params string[] properties)
        {
            Write(forWhat, true, message, properties);

        }

        private void Write(FC1LoggerForWhat forWhat, bool warning, string message, params string[] properties)
        {
            // Only Elastic, Glocal and All reach a sink; any other member logs nothing.
            if (forWhat == FC1LoggerForWhat.Elastic || forWhat == FC1LoggerForWhat.All)
            {
                // Extra values are attached only to the file logger's event; the global Log gets
                // the bare message.
                List<IDisposable> liste = CreateProperties(properties);
                if (warning)
                    logger.Warning(message);
                else
                    logger.Information(message);
                DeleteProperties(liste);
            }
            if (forWhat == FC1LoggerForWhat.Glocal || forWhat == FC1LoggerForWhat.All)
            {
                if (warning)
                    Log.Warning(message);
                else
                    Log.Information(message);
            }
                
        }


        public void Error(FC1LoggerForWhat forWhat, Exception exception, string message = "", params string[] properties)
        {
            if (forWhat == FC1LoggerForWhat.Elastic || forWhat == FC1LoggerForWhat.All)
            {
                List<IDisposable> liste = CreateProperties(properties);
                logger.Error(exception, message);
                DeleteProperties(liste);
            }
            if (forWhat == FC1LoggerForWhat.Glocal || forWhat == FC1LoggerForWhat.All)
            {
                Log.Error(exception, message);
            }
            
        }

        private List<IDisposable> CreateProperties(params string[] properties)
        {
            List<IDisposable> liste = new List<IDisposable>();
            int i = 0;
            foreach (string str in properties)
            {
                // Numbered in order, so the values "x" and "y" become param0 = "x" and param1 =
                // "y".
                var p = Serilog.Context.LogContext.PushProperty($"param{i++}", str);
                liste.Add(p);
            }

            return liste;
        }


        private void DeleteProperties(List<IDisposable> propertiesList)
        {
            // LogContext properties must be disposed in reverse order of pushing; Reverse works in
            // place on the given list.
            propertiesList.Reverse();
            foreach (IDisposable item in propertiesList)
            {
                item.Dispose();
            }
        }

        public async Task SendTo()
        {
            Information(FC1LoggerForWhat.Elastic, "Logger SendTo");
            var logPath = Path.Combine(FcPath.GetTempPath(), "Logs");
            // The file list is taken once, so files created while sending wait for the next call.
            string[] files = Directory.GetFiles(logPath);

            foreach (string file in files)
            {

                try
                {
                    var lines = File.ReadAllLines(file);


                    
                    try
                    {
                        if (lines.Any())
                        {
                            var url = _pluginContextService.GetApiEndPoint("apiSendLogs");
                            string lastElem = lines.Last();
                            // Takes all lines but the last, so commas go only between lines: lines
                            // a, b, c give [a,b,c].
                            var copyAll = lines.AsEnumerable().Reverse().Skip(1).Reverse();

                            var myJson = "[";


                            foreach (var l in copyAll)
                            {
                                myJson += l + ",";
                            }
                            myJson += lastElem;
                            myJson += "]";

                            // Removes byte order marks, which would make the array invalid JSON.
                            myJson = myJson.Replace("\ufeff", "");
                            var httpWebRequest = CreateWebRequest(url, myJson);
                            
                            await UseWebResquest(httpWebRequest, HttpStatusCode.NoContent);
                        }

                        // Reached only after a successful post or for an empty file; on failure
                        // the file stays for the next call.
                        File.Delete(file);

                    }
                    catch (Exception ex)
                    {
                        // The error goes to the file logger and is itself sent on a later call.
                        Error(FC1LoggerForWhat.Elastic,ex, "Logger SendTo");
                        // Tant pis car on a tenté
                    }
                }
                catch (Exception ex)
                {
                }
                
            }
        }

        private HttpWebRequest CreateWebRequest(string url, string json)
        {
            var request = (HttpWebRequest)WebRequest.Create(url);
            request.Method = "POST";
            request.PreAuthenticate = true;
            request.ContentType = "application/json; charset=utf-8";
            // The length is counted in UTF-8 bytes, not characters, to match what the StreamWriter
            // writes; it must be set before the request stream is opened.
            request.ContentLength = System.Text.Encoding.UTF8.GetBytes(json).Length;
            using (var streamWriter = new StreamWriter(request.GetRequestStream()))
            {
                streamWriter.Write(json);
            }


            return request;
        }

        private async Task<string> UseWebResquest(HttpWebRequest request, HttpStatusCode caseOk)
        {
            // A non-success status makes this await throw, which SendTo catches, keeping the file.
            using (var response = await request.GetResponseAsync() as HttpWebResponse)
            {
                using (var streamReader = new StreamReader(response.GetResponseStream()))
                {
                    // The body is read and discarded; the method always returns null.
                    streamReader.ReadToEnd();
                }
            }

            return null;
        }
    }
}
