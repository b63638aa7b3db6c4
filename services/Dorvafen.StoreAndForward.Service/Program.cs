/*
 * Opens a WCF host over the shared StoreAndForwardManager.Provider instance and prints the first
 * endpoint's address and the message store path. It then loops for good, sleeping
 * IntervalInSeconds and then asking the provider to forward its stored messages.
 */
namespace Dorvafen.StoreAndForward.Service
{
    using System;
    using System.ServiceModel;
    using System.Threading;
    using Dorvafen.ScriptExchangeAdapter;

    /// <summary>
    /// The store-and-forward service: hosts the configured provider as the IStoreAndForward service
    /// and forwards its stored messages every IntervalInSeconds until it is stopped
    /// </summary>
    public static class Program
    {
        public static void Main()
        {
            using (ServiceHost host = Start())
            {
                Console.WriteLine("Store and forward service: {0}, messages under {1}",
                    host.Description.Endpoints[0].Address, StoreAndForwardManager.Provider.MessageStorePath);

                while (true)
                {
                    // The interval is read again on every pass, and the sleep comes before the
                    // first forward. For example, 30 gives a 30000 ms wait.
                    Thread.Sleep(StoreAndForwardManager.Provider.IntervalInSeconds * 1000);
                    try
                    {
                        StoreAndForwardManager.Provider.ForwardMessages();
                    }
                    catch (Exception ex)
                    {
                        // Only the message is printed and the loop carries on, so one failed
                        // forward does not stop later attempts.
                        Console.WriteLine(ex.Message);
                    }
                }
            }
        }

        public static ServiceHost Start()
        {
            var host = new ServiceHost(StoreAndForwardManager.Provider);
            host.Open();
            return host;
        }
    }
}
