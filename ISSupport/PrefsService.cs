/*
 * Publishes a type as a singleton remoting service on a local TCP port and lets other code reach
 * it through a proxy. RegisterPrefService opens the server channel, lets the system pick the port
 * and saves that port in per-user settings. GetPrefService reads the same setting to build the
 * URI, so registration must have run before a client can connect.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Remoting;
using System.Runtime.Remoting.Channels;
using System.Runtime.Remoting.Channels.Ipc;
using System.Collections;
using System.Runtime.Remoting.Channels.Tcp;

namespace ISSupport
{
    public class PrefsService
    {
        private const string cServiceName = "PrefsService";

        static public void RegisterPrefService(Type inType)
        {
            string port = RegisterLocalIPC(inType, cServiceName);
            Settings.PerUser.PrefServiceChannel = port;
        }

        static public IPrefsService GetPrefService()
        {
            string port = Settings.PerUser.PrefServiceChannel;
            string strUri = String.Format("tcp://localhost:{0}/{1}", port, cServiceName);
            IPrefsService prefs = GetLocalIPC<IPrefsService>(strUri);

            return prefs;
        }


        static public T GetLocalIPC<T>(string inUri)
        {
            T ret = (T)GetLocalIPCLow(inUri, typeof(T));
            return ret;
        }

        static internal object GetLocalIPCLow(string inUri, Type inType)
        {
            // The result stays null unless the delegate passed to Common.IgnoreError reaches the
            // assignment.
            object ret = null;

            Common.IgnoreError(() =>
            {
                TcpClientChannel channel = new TcpClientChannel();
                // Registering a channel whose name is already registered throws, so the client
                // channel is registered only on the first call.
                if (ChannelServices.GetChannel(channel.ChannelName) == null)
                {
                    ChannelServices.RegisterChannel(channel, true);
                }

                ret = Activator.GetObject(inType, inUri);

                return;
            });

            return ret;
        }

        static private string RegisterLocalIPC(Type inType, string inServiceName)
        {
            IDictionary properties = new Hashtable();
            // Port 0 asks the system for a free port, which is why the port is read back from the
            // channel URI below.
            properties["port"] = 0;
            properties["authorizedGroup"] = "INTERACTIVE";
            properties["rejectRemoteRequests"] = true;

            var serverSinkProvider = new BinaryServerFormatterSinkProvider();

            TcpServerChannel channel = new TcpServerChannel(properties, serverSinkProvider);

            ChannelServices.RegisterChannel(channel, true);

            RemotingConfiguration.RegisterWellKnownServiceType(inType, inServiceName, WellKnownObjectMode.Singleton);

            string port = channel.GetChannelUri();

            // Keeps the text after the last colon, so a URI ending in ":51234" yields "51234".
            // With no usable colon the whole URI is returned.
            int idx = port.LastIndexOf(':');
            if (idx >= 0 && idx + 1 < port.Length)
            {
                port = port.Substring(idx + 1);
            }

            return port;
        }


    }
}
