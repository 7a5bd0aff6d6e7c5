using System;
using System.IO;
using System.Net;
using System.Net.WebSockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Web.Script.Serialization;
using com.sap.nw.nwbc.model.api;
using com.sap.nw.nwbc.model.api.runtime;
using com.sap.nw.nwbc.util.trace;
using com.sap.nw.nwbc.util.trace.ambit;

namespace com.sap.nw.nwbc.config
{
    /// <summary>
    /// Temporary class for content of push channel (test message for R&amp;D)
    /// </summary>
    public class PushChannel
    {
        public class PushChannelAmbit : Ambit
        {
        }

        private const string URI = "/sap/bc/apc/sap/nwbc_apc";
        private static ClientWebSocket _ws = null;
        private const int sendChunkSize = 2048;
        private const int receiveChunkSize = 2048;
        private static readonly UTF8Encoding encoder = new UTF8Encoding();

        /// <summary>
        /// Connect to APC app
        /// </summary>
        /// <param name="cookieContainer">CookieContainer</param>
        /// <param name="connection">Connection</param>
        public static async void ConnectToApc(CookieContainer cookieContainer, Connection connection)
        {
            // Each call replaces the shared static socket; a channel still open from an earlier
            // call is disposed first, which ends that call's receive loop.
            _ws?.Dispose();
            var ws = _ws = new ClientWebSocket();
            try
            {
                Uri uri = new Uri(connection.GetSysParamValue(SystemInfoParamT.UrlOfServer));

                // Only host and port are taken from the server URL; the scheme is always forced to
                // wss and the path to the fixed APC path, so a server URL on http still gets a TLS
                // socket.
                Uri uriPushChannel = new Uri("wss://" + uri.Host + ":" + uri.Port + URI);
                // The cookies from the existing browser session are passed so the handshake is
                // authenticated with that session.
                _ws.Options.Cookies = cookieContainer;
                Log<PushChannelAmbit>.Verbose("Connecting web socket for uri: " + uriPushChannel);
                await _ws.ConnectAsync(uriPushChannel, CancellationToken.None);
                Log<PushChannelAmbit>.Verbose("Connecting done successfully");
                // This await keeps the method alive until the receive loop ends, so the finally
                // block disposes the socket only after the channel closes or fails.
                await Task.WhenAll(Receive());
            }
            catch (Exception exception)
            {
                Log<PushChannelAmbit>.Verbose("Exception occurs : ", exception.Message);
            }
            finally
            {
                // Runs on success and failure alike and disposes this call's own socket; the static
                // field still points at a disposed socket afterwards unless a later call replaced it.
                ws.Dispose();
                Log<PushChannelAmbit>.Verbose("Web Socket disposed");
            }
        }
        /// <summary>
        /// Send a test message via push channel
        /// </summary>
        private static async Task Send()
        {
            // The payload is fixed text, encoded as UTF-8; the whole message is sent as one text
            // frame because endOfMessage is true.
            var sendBuffer = new ArraySegment<byte>(encoder.GetBytes("message to push channel"));

            try
            {
                Log<PushChannelAmbit>.Verbose("Start sending, buffer :" + sendBuffer.Count);
                await _ws.SendAsync(sendBuffer, WebSocketMessageType.Text, true, CancellationToken.None);
                Log<PushChannelAmbit>.Verbose("Stop sending ");
            }
            catch (Exception exception)
            {
                Log<PushChannelAmbit>.Verbose("Exception occured while sending via push channel", exception.Message);
            }

        }

        /// <summary>
        /// Receive messages from push channel and show them
        /// </summary>
        // ReSharper disable once InconsistentNaming
        private static async Task Receive()
        {
            try
            {
                byte[] buffer = new byte[receiveChunkSize];
                var rcvBuffer = new ArraySegment<byte>(buffer);
                var message = new MemoryStream();

                // The loop ends at a close frame, or once the state leaves Open.
                while (_ws.State == WebSocketState.Open)
                {
                    WebSocketReceiveResult result = await _ws.ReceiveAsync(rcvBuffer, CancellationToken.None);
                    // A close frame gets no reply and no message box: the socket closes and the
                    // loop ends.
                    if (result.MessageType == WebSocketMessageType.Close)
                    {
                        await _ws.CloseAsync(WebSocketCloseStatus.NormalClosure, string.Empty, CancellationToken.None);
                        break;
                    }
                    // A message longer than 2048 bytes arrives over several receives; its parts are
                    // collected and decoded together once the last one is in.
                    message.Write(rcvBuffer.Array, rcvBuffer.Offset, result.Count);
                    if (!result.EndOfMessage)
                    {
                        continue;
                    }
                    // A reply is sent after every message.
                    await Send();
                    string rcvStr = Encoding.UTF8.GetString(message.ToArray());
                    message.SetLength(0);

                    SystemMessage systemMessage = ParseResponse(rcvStr);
                    // The box is shown for every message, even when parsing found no JSON, in which
                    // case the three lines are empty.
                    NwbcConfiguration.Instance.ShowMessageBoxOkCancel("System Message",
                        systemMessage.Message1 + "\n" +
                        systemMessage.Message2 + "\n" +
                        systemMessage.Message3);
                }
            }
            catch (Exception exception)
            {
                Log<PushChannelAmbit>.Verbose("Exception occured while receiving message via push channel", exception.Message);
            }
        }

        /// <summary>
        /// Parsing a message which we will receive from push channel
        /// </summary>
        /// <param name="pushChannelMessage">Message (JSON) </param>
        /// 
        /// <returns>SystemMessage</returns>
        public static SystemMessage ParseResponse(string pushChannelMessage)
        {
            var systemMessage = new SystemMessage();
            try
            {
                // Text before the first brace is allowed and is cut off below; text with no brace
                // at all yields an empty message.
                if (!pushChannelMessage.Contains("{"))
                {
                    Log.Warn("push channel message does not contain json format string, content of message is : " + pushChannelMessage);
                    return systemMessage;
                }

                string jsonMessage = pushChannelMessage.Substring(pushChannelMessage.IndexOf("{", StringComparison.Ordinal));
                // In case if the message contains null terminated characters, for example ABCD\0, it can lead to failure of parsing - let's remove the terminated characters
                if(jsonMessage.Contains("\0")){
                    jsonMessage = jsonMessage.Replace("\0", string.Empty);
                }
                var serializer = new JavaScriptSerializer();
                // Only a JSON object gives a dictionary; an array or a scalar gives null and an
                // empty message is returned.
                var result = serializer.Deserialize<object>(jsonMessage) as System.Collections.Generic.Dictionary<string, object>;
                if (result == null)
                {
                    return systemMessage;
                }
                foreach (var keyValuePair in result)
                {
                    // Keys are matched exactly and case-sensitively; unknown keys are ignored, and
                    // a repeated key keeps its last value.
                    switch (keyValuePair.Key)
                    {
                        case "MESSAGE1":
                            // A JSON null value throws here, which the outer catch logs, returning
                            // the fields filled so far.
                            string messageString1 = keyValuePair.Value.ToString();
                            string icon1 = ParseIcon(ref messageString1);
                            systemMessage.Icon1 = icon1;
                            systemMessage.Message1 = messageString1;
                            break;
                        case "MESSAGE2":
                            string messageString2 = keyValuePair.Value.ToString();
                            string icon2 = ParseIcon(ref messageString2);
                            systemMessage.Icon2 = icon2;
                            systemMessage.Message2 = messageString2;
                            break;
                        case "MESSAGE3":
                            string messageString3 = keyValuePair.Value.ToString();
                            string icon3 = ParseIcon(ref messageString3);
                            systemMessage.Icon3 = icon3;
                            systemMessage.Message3 = messageString3;
                            break;
                        case "SERVER_NAME":
                            systemMessage.ServerName = keyValuePair.Value.ToString();
                            break;
                        case "EXPIRATION_DATE":
                            systemMessage.ExperationDate = keyValuePair.Value.ToString();
                            break;
                        case "EXPIRATION_TIME":
                            systemMessage.ExperationTime = keyValuePair.Value.ToString();
                            break;
                        case "DELTE_DATE":
                            systemMessage.DeleteDate = keyValuePair.Value.ToString();
                            break;
                        case "DELTE_TIME":
                            systemMessage.DeleteTime = keyValuePair.Value.ToString();
                            break;
                        case "CLIENT":
                            systemMessage.Client = keyValuePair.Value.ToString();
                            break;
                        case "LANGU":
                            systemMessage.Language = keyValuePair.Value.ToString();
                            break;
                        case "MESSAGE_ID":
                            systemMessage.ID = keyValuePair.Value.ToString();
                            break;
                        case "AUTHOR_CLIENT":
                            systemMessage.Author = keyValuePair.Value.ToString();
                            break;
                        case "AUTHOR_USER_ID":
                            systemMessage.AuthorUserID = keyValuePair.Value.ToString();
                            break;
                    }
                } 
            }
            
            catch (Exception exception)
            {
                // Parse errors never escape; the caller always gets a SystemMessage, possibly with
                // every field null.
                Log.Verbose("Exception occured while parsing push channel message, content of the message : " + pushChannelMessage, exception.ToString());
            }
           
            return systemMessage;
        }

        /// <summary>
        /// Fetch the icon type from the message
        /// </summary>
        /// <param name="message">Message with icons encoded</param>
        /// <returns>Icon [info, warning, error]</returns>
        private static string ParseIcon(ref string message)
        {
            try
            {
                string icon = null;
                // An icon is a four-character prefix with "@" at positions 0 and 3, for example
                // "@5B@Server down" gives icon "@5B@" and message "Server down".
                if (message.StartsWith("@") && message.Substring(3).StartsWith("@"))
                {
                    icon = message.Substring(0, 4);
                    message = message.Substring(4);
                }
                return icon;
            }
            catch (Exception exception)
            {
                // Reached when the message is shorter than three characters and Substring(3)
                // throws; the message is then left unchanged.
                Log.Verbose("Not possible to parse icon for push channel system message: " + message, exception);
            }
            return null;
        }
    
    }

    /// <summary>
    /// Fields hold the raw string values from the push message JSON; nothing is converted to dates
    /// or numbers.
    /// </summary>
    public class SystemMessage
    {
        public string ID;
        public string Message1 { get; set; }
        public string Message2 { get; set; }
        public string Message3 { get; set; }
        public string Icon1 { get; set; }
        public string Icon2 { get; set; }
        public string Icon3 { get; set; }
        public string ServerName { get; set; }
        public string ExperationDate { get; set; }
        public string ExperationTime { get; set; }
        public string DeleteDate { get; set; }
        public string DeleteTime { get; set; }
        public string Client { get; set; }
        public string Language { get; set; }
        public string Author { get; set; }
        public string AuthorUserID;
    }
}
