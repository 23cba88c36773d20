/*
 * Sends and receives worker messages over NetMQ, with the publisher and each subscription on its
 * own BackgroundWorker. PublishMessage only enqueues, and the publisher loop drains that queue,
 * sleeping 200 ms between passes. Each subscriber loop reads a topic frame and a body frame,
 * parses them and raises MessageReceived on its background thread. Close closes the sockets and
 * sets the stop flag that both loops check.
 */
using System.ComponentModel;
using NetMQ;
using NetMQ.Sockets;

namespace EvviRex.scenProc.Messages;

public delegate void WorkerMessageReceived(WorkerMessage message);

public struct PubArguments
{
    public int Port { get; set; }
}

public struct SubArguments
{
    public int Port { get; set; }
    public string Topic { get; set; }
    public string Topic2 { get; set; }
}

public class MessagePubSub : IMessagePubSub
{
    private readonly string address;
    private readonly bool debugOutput;
    private readonly MessageParser messageParser;
    /// <summary>
    /// Shared between PublishMessage callers and the publisher loop, and guarded by locking on the
    /// queue itself.
    /// </summary>
    private readonly Queue<WorkerMessage> pubQueue;
    private PublisherSocket pubSocket;
    private SubscriberSocket subSocket;
    private bool stop;

    public MessagePubSub(string addr, int pubPort, bool debug = false)
    {
        messageParser = new MessageParser();
        address = addr;
        debugOutput = debug;
        stop = false;
        pubQueue = new Queue<WorkerMessage>();

        SetupPub(pubPort);
    }

    public event WorkerMessageReceived MessageReceived;

    private void SetupPub(int pubPort)
    {
        var pA = new PubArguments();
        pA.Port = pubPort;

        var bwPub = new BackgroundWorker();
        bwPub.DoWork += BwPubOnDoWork;
        bwPub.RunWorkerAsync(pA);
    }

    public void Subscribe(int subPort, string topic = "", string topic2 = "")
    {
        var sA = new SubArguments();
        sA.Port = subPort;
        sA.Topic = topic;
        sA.Topic2 = topic2;

        var bwPub = new BackgroundWorker();
        bwPub.DoWork += BwSubOnDoWork;
        bwPub.RunWorkerAsync(sA);
    }

    private void BwPubOnDoWork(object sender, DoWorkEventArgs e)
    {
        var pA = (PubArguments)e.Argument;
        pubSocket = new PublisherSocket($"{address}:{pA.Port}");
        pubSocket.Options.SendHighWatermark = 100000;

        while (!stop)
        {
            // The queue is drained fully before each sleep, so a message waits up to about 200 ms
            // before it is sent.
            while (pubQueue.Count > 0)
                lock (pubQueue)
                {
                    var m = pubQueue.Dequeue();
                    // Each message is sent as two frames: first the topic frame, which subscribers
                    // filter on, then the serialized body.
                    pubSocket.SendMoreFrame(m.Topic).SendFrame(m.ToString());
                }

            Thread.Sleep(200);
        }
    }

    private void BwSubOnDoWork(object sender, DoWorkEventArgs e)
    {
        var sA = (SubArguments)e.Argument;
        subSocket = new SubscriberSocket($"{address}:{sA.Port}");
        subSocket.Options.ReceiveHighWatermark = 100000;
        // If both topics are empty, it receives everything; otherwise Topic is always subscribed,
        // and Topic2 is added only when non-empty.
        if (sA.Topic == string.Empty && sA.Topic2 == string.Empty)
        {
            subSocket.SubscribeToAnyTopic();
        }
        else
        {
            subSocket.Subscribe(sA.Topic);
            if (sA.Topic2 != string.Empty)
                subSocket.Subscribe(sA.Topic2);
        }

        while (!stop)
        {
            // These calls block until a message arrives, so the stop flag is only seen after the
            // next message.
            var topic = subSocket.ReceiveFrameString();
            var message = subSocket.ReceiveFrameString();

            if (debugOutput)
                Console.WriteLine("REC: " + topic + " | " + message);
            var parsedMessage = messageParser.Parse(message, topic);
            // Unknown names or unparseable bodies come back as null and are dropped.
            if (parsedMessage != null)
                MessageReceived?.Invoke(parsedMessage);
        }
    }

    public void PublishMessage(WorkerMessage message)
    {
        if (debugOutput)
            Console.WriteLine("PUB: " + message.Topic + " | " + message.Name);
        lock (pubQueue)
        {
            pubQueue.Enqueue(message);
        }
    }

    public void Close()
    {
        pubSocket?.Close();
        subSocket?.Close();

        stop = true;
    }
}
