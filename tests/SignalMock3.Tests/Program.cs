using System;
using System.Text;

namespace SignalMock3.Tests
{
    // xunit.v3's generated entry point sometimes crashes mono at exit; this one flushes and exits itself.
    class Runner : Xunit.Runner.InProc.SystemConsole.ConsoleRunner
    {
        public Runner(string[] args) : base(args)
        {
        }

        protected override void SetOutputEncoding()
        {
            Console.OutputEncoding = new UTF8Encoding(false);
        }

        [STAThread]
        static int Main(string[] args)
        {
            int nResult = new Runner(args).EntryPoint(null, null).GetAwaiter().GetResult();
            Console.Out.Flush();
            Environment.Exit(nResult);
            return nResult;
        }
    }
}
