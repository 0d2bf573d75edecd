// Part of the stand-in for the drug pricing server that can't be had here.
namespace PricingServer
{
    /// <summary>Runs the stand-in pricing server until it is stopped.</summary>
    public static class Program
    {
        /// <summary>Entry point; see <see cref="PricingServerApp.Create"/> for the options.</summary>
        public static void Main(string[] args)
        {
            PricingServerApp.Create(args).Run();
        }
    }
}
