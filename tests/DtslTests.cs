extern alias dpme2;

using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;
using Xunit;
using CommandFileMgr = dpme2::GALVEVO.CommandFileMgr;
using ConfigFileMgr = dpme2::GALVEVO.ConfigFileMgr;
using CppWraper = dpme2::GALVEVO.CppWraper;
using EventData = dpme2::GALVEVO.EventData;
using OperationData = dpme2::GALVEVO.OperationData;
using XmlFileMgr = dpme2::GALVEVO.XmlFileMgr;

namespace Tests
{
    /// <summary>
    /// The dtsl.dll stand-in (stubs/dtsl: libdtsl.so and its engine dtcmd.exe) through the
    /// programs' own CppWraper, CommandFileMgr, XmlFileMgr and ConfigFileMgr. In the UI
    /// collection, since the mail tests point the process-wide DTSL_CONFIG at their own file.
    /// </summary>
    [Collection("UI")]
    public class DtslTests : IDisposable
    {
        const uint Success = 0, Canceled = 2, Pause = 3, InProgress = 4;
        readonly string root = Path.Combine(Path.GetTempPath(), "dtsl-test-" + Guid.NewGuid().ToString("N"));

        [DllImport("libc")]
        static extern int kill(int pid, int sig);
        const int SIGSTOP = 19;

        public DtslTests() { Directory.CreateDirectory(root); }

        public void Dispose()
        {
            Environment.SetEnvironmentVariable("DTSL_CONFIG", null);
            try { Directory.Delete(root, true); } catch (IOException) { }
        }

        /// <summary>A folder with two small files, and one sparse file of bigBytes when asked.</summary>
        string Source(long bigBytes = 0)
        {
            string dir = Path.Combine(root, "src");
            Directory.CreateDirectory(Path.Combine(dir, "sub"));
            File.WriteAllText(Path.Combine(dir, "a.txt"), "alpha");
            File.WriteAllText(Path.Combine(dir, "sub", "b.txt"), "beta");
            if (bigBytes > 0)
                using (var f = File.Create(Path.Combine(dir, "big.bin"))) f.SetLength(bigBytes);
            return dir;
        }

        static CommandFileMgr MakeTask(string source, string target)
        {
            var task = new CommandFileMgr("");
            task.SetParameter("OperationName", "dtsl-test");
            task.SetParameter("OperationType", "BEAM");
            if (source != null) task.SetSourceTargetPair(source, target, 0);
            return task;
        }

        uint Start(string source)
        {
            string response = "";
            // The target is written the code's way, with a backslash.
            int rc = MakeTask(source, root + "\\copy").Execute(ref response);
            Assert.True(rc == 0, response);
            return uint.Parse(response);
        }

        static OperationData Operation(uint id)
        {
            var list = new List<OperationData>();
            CppWraper.GetOperationDatas("", ref list, -1, true);
            return list.Single(o => o.taskID == id);
        }

        static OperationData WaitFor(uint id, Func<OperationData, bool> until)
        {
            OperationData op = Operation(id);
            for (int i = 0; i < 600 && !until(op); i++)
            {
                Thread.Sleep(50);
                op = Operation(id);
            }
            return op;
        }

        static bool Ended(OperationData o) { return o.taskStatus != InProgress && o.taskStatus != Pause; }

        /// <summary>The events the Events tab would show for this filter.</summary>
        static List<EventData> Events(string taskIds, string components, string level)
        {
            var filter = new XmlFileMgr();
            filter.RootName = "filter";
            filter.LoadXml();
            filter.SetValue("taskid", taskIds);
            filter.SetValue("component", components);
            filter.SetValue("debugLevel", level);
            var list = new List<EventData>();
            CppWraper.GetEventDatas(filter.GetXmlString(), ref list, -1, true);
            return list;
        }

        [Fact]
        public void TaskCopiesFolderAndEndsSuccessAt100WithEvents()
        {
            uint id = Start(Source());
            OperationData op = WaitFor(id, Ended);
            Assert.Equal(Success, op.taskStatus);
            Assert.Equal(100, op.progress);
            Assert.Equal("dtsl-test", op.operationName);
            Assert.Equal(Environment.UserName, op.userName);
            Assert.True(op.endTime >= op.startTime && op.startTime > 0);
            Assert.Equal("beta", File.ReadAllText(Path.Combine(root, "copy", "sub", "b.txt")));
            List<EventData> events = Events(id.ToString(), "DTCMD", "INFO");
            Assert.Contains(events, e => e.message.StartsWith("Copied "));
            Assert.Contains(events, e => e.message.Contains("succeeded"));
        }

        [Fact]
        public void CancelOfRunningTaskEndsCanceled()
        {
            uint id = Start(Source(400000000));
            int result = -1;
            CppWraper.KillTask(id.ToString(), ref result);
            Assert.Equal(0, result);
            Assert.Equal(Canceled, WaitFor(id, Ended).taskStatus);
            Assert.Contains(Events(id.ToString(), "DTCMD", "WARNING"), e => e.message.Contains("canceled"));
        }

        [Fact]
        public void StoppedTaskReadsPausedAndResumeFinishesIt()
        {
            uint id = Start(Source(200000000));
            kill((int)Operation(id).processID, SIGSTOP);
            Assert.Equal(Pause, WaitFor(id, o => o.taskStatus != InProgress).taskStatus);
            int result = -1;
            CppWraper.ResumeTask(id.ToString(), ref result);
            Assert.Equal(0, result);
            OperationData op = WaitFor(id, Ended);
            Assert.Equal(Success, op.taskStatus);
            Assert.Equal(100, op.progress);
        }

        [Fact]
        public void EventsFilterByTaskComponentAndLevel()
        {
            string marker = "dtsl-test " + Guid.NewGuid();
            CppWraper.Log(dpme2::GALVEVO.elog_serverity_t.ELOG_ERROR, dpme2::GALVEVO.comp_id_t.COMP_SOLTERO, marker);
            CppWraper.Log(dpme2::GALVEVO.elog_serverity_t.ELOG_DEBUG, dpme2::GALVEVO.comp_id_t.COMP_DTMON, marker + " debug");
            uint id = Start(Source());
            WaitFor(id, Ended);

            List<EventData> all = Events("ALL", "ALL", "INFO");
            Assert.Contains(all, e => e.message == marker && e.taskID == 0 && e.componentID == 7 && e.serverity == 4);
            Assert.DoesNotContain(all, e => e.message == marker + " debug");
            List<EventData> task = Events(id.ToString(), "ALL", "INFO");
            Assert.NotEmpty(task);
            Assert.All(task, e => Assert.Equal(id, e.taskID));
            List<EventData> solteroErrors = Events("0," + id, "SOLTERO", "ERROR");
            Assert.Contains(solteroErrors, e => e.message == marker);
            Assert.All(solteroErrors, e => Assert.Equal(7u, e.componentID));
            Assert.Contains(Events("ALL", "DTMON,DTCMD", "DEBUG"), e => e.message == marker + " debug");
        }

        [Fact]
        public void EstimateCountsFilesAndFoldersOrMinusOne()
        {
            string src = Source();
            Assert.Equal(4, CppWraper.EstimateRAMRequirement(MakeTask(src, "/tmp\\x").GetXmlString(), false));
            Assert.Equal(-1, CppWraper.EstimateRAMRequirement(MakeTask(src + "/missing", "/tmp\\x").GetXmlString(), false));
        }

        [Fact]
        public void LicenceServerRefusesActivation()
        {
            Assert.Equal(1, (int)CppWraper.ValidateKey());
            Assert.Equal(0u, CppWraper.ExpirationDate());
            foreach (string key in new[] { "", "TRIAL", "1234-5678-9ABC" })
                Assert.Equal(32001, CppWraper.MakeActiveKey(key));
            Assert.Equal(0, CppWraper.LicenseValueInt(0));
            Assert.Equal("p@ss wörd", CppWraper.Decript(CppWraper.Encript("p@ss wörd")));
        }

        /// <summary>Saves the mail settings the way the Setup tab does and points the stand-in at them.</summary>
        void MailSettings(int port)
        {
            string path = Path.Combine(root, "test.Config");
            var config = new ConfigFileMgr(path, null);
            config.SetEventLogSettings("SMTPServer", "127.0.0.1");
            config.SetEventLogSettings("SMTPPort", port);
            config.SetEventLogSettings("SSL", false);
            config.SetEventLogSettings("EmailID", "console@example.com");
            config.SetEventLogEncriptSettings(dpme2::GALVEVO.GalvevoConstants.strPassword, "secret");
            config.SetEventLogSettings("RecipientEmail", "admin@example.com");
            config.SaveXml();
            Environment.SetEnvironmentVariable("DTSL_CONFIG", path);
        }

        static string SmtpListener(TcpListener listener)
        {
            using (TcpClient client = listener.AcceptTcpClient())
            using (NetworkStream stream = client.GetStream())
            {
                var reader = new StreamReader(stream, Encoding.ASCII);
                var writer = new StreamWriter(stream, Encoding.ASCII) { NewLine = "\r\n", AutoFlush = true };
                var got = new StringBuilder();
                bool data = false;
                writer.WriteLine("220 test listener");
                for (string line; (line = reader.ReadLine()) != null;)
                {
                    got.AppendLine(line);
                    if (data) { if (line == ".") { data = false; writer.WriteLine("250 queued"); } }
                    else if (line.StartsWith("DATA")) { data = true; writer.WriteLine("354 go on"); }
                    else if (line.StartsWith("QUIT")) { writer.WriteLine("221 bye"); break; }
                    else writer.WriteLine("250 ok");
                }
                return got.ToString();
            }
        }

        [Fact]
        public void TestMailReachesListenerOnLoopback()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            try
            {
                MailSettings(((IPEndPoint)listener.LocalEndpoint).Port);
                string received = null;
                var server = new Thread(() => received = SmtpListener(listener));
                server.Start();
                Assert.Equal(0, CppWraper.SendEmail("Test Mail", "This is for testing SMTP mail setting"));
                Assert.True(server.Join(10000));
                Assert.Contains("RCPT TO:<admin@example.com>", received);
                Assert.Contains("Subject: Test Mail", received);
                Assert.Contains("This is for testing SMTP mail setting", received);
            }
            finally { listener.Stop(); }
        }

        [Fact]
        public void ErrorPaths()
        {
            // a task without a source/target pair
            string response = "";
            Assert.NotEqual(0, MakeTask(null, null).Execute(ref response));
            Assert.NotEqual("", response);

            // an unknown task, and one that has ended
            int result = 0;
            Assert.NotEqual("", CppWraper.KillTask("999999", ref result));
            Assert.NotEqual(0, result);
            result = 0;
            Assert.NotEqual("", CppWraper.ResumeTask("999999", ref result));
            Assert.NotEqual(0, result);
            uint id = Start(Source());
            WaitFor(id, Ended);
            result = 0;
            CppWraper.KillTask(id.ToString(), ref result);
            Assert.NotEqual(0, result);

            // the mail server is down
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            MailSettings(port);
            Assert.NotEqual(0, CppWraper.SendEmail("Test Mail", "nobody listens"));
        }
    }
}
