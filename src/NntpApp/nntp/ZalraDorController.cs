using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using NntpApp;
using NntpApp.forms;
using NntpApp.nntp.server;
using NntpApp.util;

namespace NntpApp.nntp
{
    public class ZalraDorController
    {
        public static readonly ZalraDorController Instance = new ZalraDorController();

        private const string CommandIsRunning = "isrunning";
        private const string CommandOpenLink = "openlink";
        private const string CommandOpenNzbFile = "opennzbfile";
        private const string CommandPause = "pause";
        private const string ResponseOk = "OK";
        private const string ResponseError = "ERROR";
        private const string ResponseShutdown = "SHUTDOWN";
        private const string ResponseUnknown = "UNKNOWN";
        private const string LinkPrefix = "zalrador:";
        private const string PortFileName = "port.txt";
        private const string ThreadName = "ZalraDorController";
        private const string LogCategory = "ZalraDorController";
        private const string LocalHost = "127.0.0.1";

        private TcpListener Listener = null;
        private List<CachedValue> cachedValues = new List<CachedValue>();

        /// <summary>
        /// Caches commands that could not be sent to a running instance.
        /// </summary>
        private class CachedValue
        {
            public            string key;
            public            string value;
        }

        private delegate string ProcessDelegate(String firstParameter, String secondParameter);

        private ZalraDorController()
        {
        }

        /// <summary>
        /// Checks if ZalraDor is already running. If so, returns true, else false.
        /// </summary>
        public bool IsOtherInstanceRunning()
        {
            return Invoke(CommandIsRunning, "") == ResponseOk;
        }

        /// <summary>
        /// Invokes opening of an ZalraDor link in ZalraDor.Instance
        /// </summary>
        public void OpenZalradorLink(String link)
        {
            Notify(CommandOpenLink, link);
        }

        /// <summary>
        /// Invokes opening of an .nzb file in ZalraDor.Instance
        /// </summary>
        public void OpenNZBFile(String link)
        {
            Notify(CommandOpenNzbFile, link);
        }

        /// <summary>
        /// Invokes an pause request for ZalraDor.Instance
        /// </summary>
        public void Pause(bool pause)
        {
            Notify(CommandPause, pause.ToString());
        }

        private void Notify(String key, String value)
        {
            // Try run directly.
            String result = Invoke(key, value);
            // If ok return.
            if (result != null)
                return;
            // If failed, queue.
            CachedValue cached = new CachedValue();
            cached.key = key;
            cached.value = value;

            cachedValues.Add(cached);
        }

        public void RunCommands()
        {
            foreach (CachedValue cached in cachedValues)
                process(cached.key, cached.value);
        }

        public bool HasQueuedCommands
        {
            get { return cachedValues.Count >= 1; }
        }

        /// <summary>
        /// Tries to send the command to the running instance.
        /// </summary>
        /// <returns>The response on success, null on failure</returns>
        private String Invoke(String firstParameter, String secondParameter)
        {
            try
            {
                // Read port from file.
                String portFile = Path.Combine(Program.CfgPath, PortFileName);
                if (!FileUtil.ExistsFile(portFile))
                    return null;
                String portString = FileUtil.GetFileAsString(portFile);
                int port = StringUtil.ToInt(portString, -1);
                if (port <= 0 || port > 65536)
                    return null;

                // Create connection.
                TcpClient client = new TcpClient(LocalHost, port);
                try
                {
                    client.ReceiveTimeout = 15000;
                    client.SendTimeout = 15000;
                    Stream stream = client.GetStream();
                    try
                    {
                        send(stream, firstParameter);
                        send(stream, secondParameter);

                        return receive(stream);
                    }
                    finally
                    {
                        stream.Close();
                    }
                }
                finally
                {
                    client.Close();
                }
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// Starts the server (non-blocking).
        /// </summary>
        public void StartServer()
        {
            try
            {
                // Find free port.
                int port = Partner.Instance.GetControllerPort();
                for (int i = 0; i < 10; i++)
                {
                    try
                    {
                        // Listen onloopback port. Not available to internet.
                        Listener = new TcpListener(IPAddress.Loopback, port);
                        Listener.Start();
                        break;
                    }
                    catch (Exception e)
                    {
                        Log(e);
                        port++;
                    }
                }

                // Write port to file.
                FileUtil.SaveStringToFile(port.ToString(), 
                    Path.Combine(Program.CfgPath, PortFileName));

                // Start listen thread.
                ThreadUtil.StartThread(ThreadName, Dispatch,
                    StopThread);
            }
            catch (Exception e)
            {
                Log(e);
            }
        }

        /// <summary>
        /// Stops the server (called from thread). Do not call on UI-Thread!
        /// </summary>
        public void StopThread(Thread thread)
        {
            if (Listener != null)
                Listener.Stop();
        }

        private void Dispatch()
        {
            try
            {
                while (true)
                {
                    // Wait for connection.
                    TcpClient remoteClient = Listener.AcceptTcpClient();
                    // Start processing in exception handler.
                    try
                    {
                        remoteClient.ReceiveTimeout = 15000;
                        remoteClient.SendTimeout = 15000;
                        Stream stream = remoteClient.GetStream();
                        try
                        {
                            // Receive client's command.
                            String remoteKey = receive(stream);
                            String remoteValue = receive(stream);

                            // Process it.
                            String returnValue = process(remoteKey, remoteValue);
                            if (returnValue == null)
                                returnValue = "";

                            // Stream back the response.
                            send(stream, returnValue);
                            stream.Flush();
                        }
                        finally
                        {
                            stream.Close();
                        }
                    }
                    catch (InvalidOperationException)
                    {
                        break;
                    }
                    catch (ThreadAbortException)
                    {
                        break;
                    }
                    catch (Exception e)
                    {
                        Log(e);
                    }
                    finally
                    {
                        try
                        {
                            remoteClient.Close();
                        }
                        catch
                        {
                            // Ignore errors.
                        }
                    }
                }
            }
            catch (Exception e)
            {
                Log(e);
            }
        }

        private void Log(Exception e)
        {
            AppLog.Log(LogCategory, e);
        }

        /// <summary>
        /// Processes the command received from another instance, on the
        /// main window's thread.
        /// </summary>
        private String process(String firstParameter, String secondParameter)
        {
            try
            {
                if (ZalraDor.forms.ZalraDorForm.Instance == null)
                    return ResponseError;
                if (ZalraDor.forms.ZalraDorForm.Instance.InvokeRequired)
                {
                    // Invoke process in main thread.
                    return (String) ZalraDor.forms.ZalraDorForm.Instance.Invoke(
                        new ProcessDelegate(
                        processInUIThread), firstParameter, secondParameter);
                }
                else
                    // We're in the main thread, process directly.
                    return processInUIThread(firstParameter, secondParameter);
            }
            catch (Exception e)
            {
                Log(e);
                return ResponseError;
            }
        }

        /// <summary>
        /// Processes the command and returns a response (or null).
        /// Ignores exceptions and deals with bad data gracefully.
        /// </summary>
        private String processInUIThread(String firstParameter, String secondParameter)
        {
            try
            {
                if (firstParameter == CommandIsRunning)
                {
                    // Another instance asks whether we're running.
                    bool flag = false;
                    try
                    {
                        if (!ZalraDor.forms.ZalraDorForm.Instance.IsDisposed)
                        {
                            WinUtil.FlashWindow();
                            flag = true;
                        }
                    }
                    catch (Exception)
                    {
                        // Ignore if disposed.
                    }
                    if (!flag)
                    {
                        // Shutdown, since we have hung in on shutdown.
                        try
                        {
                            Application.Exit();
                        }
                        catch (Exception)
                        {
                            // Ignore.
                        }
                        return ResponseShutdown;
                    }
                    return ResponseOk;
                }
                else if (firstParameter == CommandOpenLink)
                {
                    // Another instance sends us a link to open.
                    if (secondParameter.StartsWith(LinkPrefix)
                        && ZalradorLinkUtil.IsValidLink(secondParameter))
                    {
                        // Valid link, open it.
                        ZalradorLinkUtil.OpenLink(ZalraDor.forms.ZalraDorForm.Instance, secondParameter,
                            true);
                        // Show window.
                        WinUtil.FlashWindow();
                    }

                    return ResponseOk;
                }
                else if (firstParameter == CommandOpenNzbFile)
                {
                    // Another instance sends us an .nzb file to process. 
                    AppCommandsWindows.Instance.ImportNewzbinFile(secondParameter);
                    // Show window.
                    WinUtil.FlashWindow();
                    return ResponseOk;
                }
                else if (firstParameter == CommandPause)
                {
                    // Another instance sends us a pause request.
                    AppEvents.SetPauseDownloads(secondParameter == Boolean.TrueString);
                    return ResponseOk;
                }
                else
                    return ResponseUnknown;
            }
            catch (Exception e)
            {
                Log(e);
                return ResponseError;
            }
        }

        private String receive(Stream stream)
        {
            try
            {
                int receiveSize = receiveInt(stream);

                MemoryStream dataStream = new MemoryStream();

                // Receive data. Cannot use memory array, in case bytes are zero.
                for (int i = 0; i < receiveSize; i++)
                {
                    int nextByte = stream.ReadByte();
                    if (nextByte == -1)
                        return "";
                    dataStream.WriteByte((byte)nextByte);
                }

                return Encoding.UTF8.GetString(dataStream.ToArray());
            }
            catch (Exception)
            {
                return "";
            }
        }

        private void send(Stream stream, String data)
        {
            byte[] dataBytes = Encoding.UTF8.GetBytes(data);

            // Send length.
            sendInt(stream, dataBytes.Length);

            // Send data.
            stream.Write(dataBytes, 0, dataBytes.Length);
        }

        /// <summary>
        /// Writes a big-endian four byte integer value.
        /// </summary>
        private void sendInt(Stream stream, int value)
        {
            stream.WriteByte((byte)(value >> 24));
            stream.WriteByte((byte)(value >> 16));
            stream.WriteByte((byte)(value >> 8));
            stream.WriteByte((byte)(value >> 0));
        }

        /// <summary>
        /// Reads a big-endian four byte integer value.
        /// </summary>
        private int receiveInt(Stream stream)
        {
            int b4 = stream.ReadByte() & 0xff;
            int b3 = stream.ReadByte() & 0xff;
            int b2 = stream.ReadByte() & 0xff;
            int b1 = stream.ReadByte() & 0xff;
            
            return (b4 << 24) | (b3 << 16) | (b2 << 8) | b1;
        }

    }
}
