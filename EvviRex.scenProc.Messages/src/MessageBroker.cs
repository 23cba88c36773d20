/*
 * Runs a NetMQ XSUB/XPUB proxy on a background worker. Publishers connect to pubPort, subscribers
 * connect to subPort, and the proxy forwards traffic between them.
 */
using System.ComponentModel;
using EvviRex.Utils;
using NetMQ;
using NetMQ.Sockets;

namespace EvviRex.scenProc.Messages;

public class MessageBroker
{
    private readonly int pubPort;
    private readonly int subPort;

    public MessageBroker(int aPubPort = 8000, int aSubPort = 8001)
    {
        pubPort = aPubPort;
        subPort = aSubPort;

        var bwProxy = new BackgroundWorker();
        bwProxy.DoWork += BwProxyOnDoWork;
        bwProxy.RunWorkerAsync();
    }

    private void BwProxyOnDoWork(object sender, DoWorkEventArgs e)
    {
        var localIpAddress = IpAddress.GetLocalIpAddress();
        // The XPUB side binds subPort, where subscribers connect. The '@' prefix makes each socket
        // bind rather than connect.
        var pubSocket = new XPublisherSocket($"@tcp://{localIpAddress}:{subPort}");
        var subSocket = new XSubscriberSocket($"@tcp://{localIpAddress}:{pubPort}");

        var proxy = new Proxy(subSocket, pubSocket);
        proxy.Start();
    }

    public static void Dummy()
    {
    }
}
