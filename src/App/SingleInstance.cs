/*
 * Keeps one process per machine and name: the process that finds no named wait event opens an IPC
 * remoting endpoint and creates the event, and a later process that finds it sends its arguments
 * and exits. InstanceProxy's static fields hold the shared flag and arguments. The later process
 * calls UpdateState through the endpoint, then signals the event, so a thread-pool callback in the
 * first process calls the supplied handler.
 */
namespace App
{
	#region Includes

	using System;
    using System.Collections;
    using System.Runtime.Remoting;
    using System.Runtime.Remoting.Channels;
    using System.Runtime.Remoting.Channels.Ipc;
    using System.Runtime.Serialization.Formatters;
    using System.Security.Principal;
    using System.Diagnostics;
	using System.Threading;
	using IntegritiInstaller;
	#endregion Includes

    /// <summary>
    /// Makes sure only one instance of the application runs on a computer. A later instance
    /// passes its command line arguments to the running instance and then exits.
    /// </summary>
    public static class SingleInstance
    {
        #region Methods...

        public static bool TryClaimFirstInstance(string uniqueName, EventHandler<FirstInstanceEventArgs> handler)
        {
            EventWaitHandle waitHandle = null;
            // Machine name and unique name are joined with a hyphen, so "PC1" and "MyApp" give
            // "PC1-MyApp".
            string eventName = string.Format("{0}-{1}", Environment.MachineName, uniqueName);

            InstanceProxy.IsFirstInstance = false;
            InstanceProxy.CommandLineArgs = Environment.GetCommandLineArgs();

            try
            {
                // Any exception from OpenExisting, not just a missing event, is taken to mean this
                // process is first.
                waitHandle = EventWaitHandle.OpenExisting(eventName);
            }
            catch
            {
                InstanceProxy.IsFirstInstance = true;
            }

            if (InstanceProxy.IsFirstInstance)
            {
                // The channel is registered before the event exists, so a later instance that opens
                // the event also finds the channel to pass its arguments through.
                RegisterServerChannel(uniqueName);

                waitHandle = new EventWaitHandle(false, EventResetMode.AutoReset, eventName);
                // With executeOnlyOnce false and no timeout, the callback is meant to run on each
                // signal.
                ThreadPool.RegisterWaitForSingleObject(waitHandle, OnSecondInstanceSignaled, handler, Timeout.Infinite, false);
                waitHandle.Close();
            }
            else
            {
                NotifyFirstInstance(uniqueName);

                if (waitHandle != null)
                {
                    waitHandle.Set();
                }

                // The later process ends here, so the method only returns in the first process,
                // with true.
                Environment.Exit(0);
            }

            return InstanceProxy.IsFirstInstance;
        }

        private static void NotifyFirstInstance(string uniqueName)
        {
            IpcClientChannel clientChannel = new IpcClientChannel();
            ChannelServices.RegisterChannel(clientChannel, true);

            string uri = string.Format("ipc://{0}{1}/{1}", Environment.MachineName, uniqueName);
            InstanceProxy proxy = Activator.GetObject(typeof(InstanceProxy), uri) as InstanceProxy;

            if (proxy != null)
            {
                proxy.UpdateState(InstanceProxy.IsFirstInstance, InstanceProxy.CommandLineArgs);
            }

            ChannelServices.UnregisterChannel(clientChannel);
        }

        private static void RegisterServerChannel(string uniqueName)
        {
            IDictionary properties = new Hashtable();
            properties["portName"] = Environment.MachineName + uniqueName;
            properties["authorizedGroup"] = WindowsIdentity.GetCurrent().Name;
            // Exclusive use stops a second server from opening the same port name.
            properties["exclusiveAddressUse"] = true;

            BinaryServerFormatterSinkProvider serverProvider = new BinaryServerFormatterSinkProvider();
            // Low limits deserialization on this channel to basic types.
            serverProvider.TypeFilterLevel = TypeFilterLevel.Low;

            IpcServerChannel serverChannel = new IpcServerChannel(properties, serverProvider);
            ChannelServices.RegisterChannel(serverChannel, true);

            RemotingConfiguration.RegisterWellKnownServiceType(typeof(InstanceProxy), uniqueName, WellKnownObjectMode.Singleton);

            Process.GetCurrentProcess().Exited += (sender, e) => ChannelServices.UnregisterChannel(serverChannel);
        }

        private static void OnSecondInstanceSignaled(object state, bool timedOut)
        {
            // State is the handler passed at registration; anything else means no call.
            EventHandler<FirstInstanceEventArgs> handler = state as EventHandler<FirstInstanceEventArgs>;
            if (handler == null)
            {
                return;
            }

            // The handler itself is passed as the sender.
            handler(state, new FirstInstanceEventArgs(InstanceProxy.IsFirstInstance, InstanceProxy.CommandLineArgs));
        }

        #endregion Methods...
    }
}
