/*
 * Sends ASCII text datagrams over UDP to one server endpoint parsed from an "address:port" string.
 * StartClient must run before SendPacket: it creates the socket, binds it to the first free local
 * port from 23102 to 23200 and switches it to non-blocking mode. A static set shared by every
 * instance records the ports already taken in this process, so several clients in one process skip
 * each other's ports. StopClient, also called from OnDestroy, releases the port and closes the
 * socket. Send failures are only logged, while sending before initialization reports an error to
 * the network manager.
 */
using UnityEngine;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Collections.Generic;

public class ClientUdpBase : MonoBehaviour
{
    /// <summary>
    /// Null until StartClient and set back to null by StopClient; IsInitialized and SendPacket test
    /// it before use.
    /// </summary>
    protected UdpClient m_client = null;
    // The endpoint we used to send 
    protected IPEndPoint m_ipAddressAndPort = null;
    public bool m_debugLog = false;

    // Used to allow multiple clients on same ip/machine to connect to a server at same time
    private static HashSet<int> m_allBoundPorts = new HashSet<int>(); // Keep track of all ports in use on machine locally
    /// <summary>
    /// -1 means no local port is held; otherwise it is the port this instance added to the static
    /// set.
    /// </summary>
    protected int m_boundPort = -1;

    [HideInInspector]
    public ManagerNetwork m_manager = null;

    private void Start()
    {
        // Debug logging is forced off in non-debug builds, whatever the inspector set.
        if (!Debug.isDebugBuild)
        {
            m_debugLog = false;
        }
    }

    protected void DebugLogMessage(object message)
    {
        if (m_debugLog)
        {
            Console.Log(message);
        }
    }

    public bool StartClient(string adrAndPort)
    {
        if (string.IsNullOrEmpty(adrAndPort))
        {
            Console.LogError("adrAndPort is empty!");
            return false;
        }

        // example: "127.0.0.1:23101";
        string[] splitValues = adrAndPort.Split(':');
        // Only the text after the first colon is read as the port. A string with no colon makes
        // splitValues[1] throw, and a non-numeric port makes int.Parse throw; neither is caught
        // here.
        int serverListeningPort = int.Parse(splitValues[1]);

        m_ipAddressAndPort = new IPEndPoint(IPAddress.Parse(splitValues[0]), serverListeningPort);     

        m_client = new UdpClient();
        m_client.ExclusiveAddressUse = true;

        // Bind client port as early in game startup as possible (otherwise this client port will be unusable)
        // Must be bind to unique but fixed port between 23102-23200 (needs be fixed for multiple clients on same host)
        m_boundPort = -1;
        // Ports are tried in ascending order. For example, if 23102 is already in the static set
        // and binding 23103 throws, the loop binds 23104 and breaks with m_boundPort = 23104.
        for (int i = 23102; i <= 23200; i++)
        {
            if (m_allBoundPorts.Contains(i)) { continue; }
            try
            {
                m_boundPort = i;
                m_client.Client.Bind(new IPEndPoint(IPAddress.Any, m_boundPort));
                break;
            }
            catch (System.Exception)
            {
                // Resetting to -1 keeps a failed try from looking like a bind if the range runs
                // out.
                m_boundPort = -1;
                Console.LogWarning("Client port not available: " + i);
            }
        }
        // Only a port that actually bound enters the shared set, so StopClient removes exactly
        // what was added.
        if (m_boundPort >= 0) { m_allBoundPorts.Add(m_boundPort); }
        else { Console.LogError("No client port available!"); return false; }

       
        // Use Non-blocking mode
        m_client.Client.Blocking = false;
     
        DebugLogMessage("My client port: " + m_boundPort);

        return true;
    }

    public void StopClient()
    {
        // Releasing the port from the set lets another instance pick it on its next StartClient.
        if (m_boundPort >= 0)
        {
            m_allBoundPorts.Remove(m_boundPort);
            m_boundPort = -1;
        }

        if (m_client != null)
        {            
            m_client.Close();
            m_client = null;
        }
    }

    private void OnDestroy()
    {
        StopClient();
    }

    virtual protected void UDPSendError()
    {
        Console.LogError("ERROR: Udp Client not initialized!!!");

        // Subclasses may override this; the base version needs m_manager to be set, since it
        // reports the error code string to the manager.
        m_manager.UDPCallback_Error("UDP_NOT_INITIALIZED", true);
    }

    public bool IsInitialized()
    {
        if (m_client == null || m_ipAddressAndPort == null)
        {
            return false;
        }
        return true;
    }
    
    public void SendPacket(string msg)
    {
        if (m_client != null && m_ipAddressAndPort != null)
        {
            try
            {
                // Poll with -1 waits without a timeout until the socket is writable. A false
                // result or any exception only logs "NOT SENT" when debug logging is on, and the
                // message is dropped.
                if (m_client.Client.Poll(-1, SelectMode.SelectWrite))
                {
                    DebugLogMessage("sending: " + msg + " // TIME: " + Time.time);
                    // Encoding.ASCII replaces characters outside ASCII with '?'.
                    byte[] sendBytes = Encoding.ASCII.GetBytes(msg);
                    m_client.Send(sendBytes, sendBytes.Length, m_ipAddressAndPort);
                }
                else
                {
                    if (m_debugLog)
                    {
                        Console.LogWarning("NOT SENT: " + Time.time);
                    }
                }
                
            }
            catch (System.Exception)
            {
                if (m_debugLog)
                {
                    Console.LogWarning("NOT SENT: " + Time.time);
                }
            }
        }
        else
        {
            UDPSendError();
        }
    }
}
