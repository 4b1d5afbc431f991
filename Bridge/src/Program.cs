/*
 * Entry point that sets up dependency injection and runs the bridge on standard input and output
 * until the input ends.
 */
using Bridge.Configuration;
using Bridge.Scanner;
using Bridge.Toast;
using MediatR;
using Microsoft.Extensions.DependencyInjection;
using Serilog;
using System.IO;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace Bridge
{
    public sealed class Program
    {
        [System.STAThread]
        public static async Task Main()
        {
            var input = System.Console.OpenStandardInput();
            var output = System.Console.OpenStandardOutput();

            await Startup(input, output);
        }

        internal static async Task Startup(Stream input, Stream output)
        {
            // Encoding.UTF8 is registered so that Bridge's Encoding parameter resolves to it, and
            // the mediator scans this assembly for handlers; with CancellationToken.None, only the
            // end of input stops the loop.
            await new ServiceCollection()
                 .AddTransient<IWiaScanner, WiaScanner>()
                 .AddTransient((_) => Encoding.UTF8)
                 .AddMediatR((options) => options.RegisterServicesFromAssemblyContaining<Program>())
                 .AddLogger()
                 .AddTransient<Bridge>()
                 .SetupToast()
             .BuildServiceProvider()
             .GetRequiredService<Bridge>()
             .ListenAsync(input, output, CancellationToken.None);
        }
    }
}
