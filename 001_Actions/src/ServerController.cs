/*
 * Connects the game to its server over TCP, logs the player in through one of several social
 * connectors, and keeps outgoing requests flowing until the socket drops. Init registers the
 * connectors, restores the last login type and, when useServer is set, starts ConnectWrapper, then
 * waits until the first login finishes. ConnectWrapper starts TcpTransport once, which owns the
 * socket and sets the static Connected cell. While the socket is up, ConnectWrapper runs
 * ConnectNew, which does the session check, the save checks, the login selector, login and body
 * application, then drives PingServer and SendRequests. Send writes length-prefixed JSON frames
 * into a shared send buffer that TcpTransport flushes. Received bytes are parsed by CheckForEvents
 * and published on receavedMessages, where WaitForResponse and SendRequests listen.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using Facebook.Unity;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using UnityEngine;
using UnityEngine.UI;
using Debug = UnityEngine.Debug;
using Object = UnityEngine.Object;

/// <summary>
/// Also acts as Unity's log handler once Init installs it, so log output is collected into
/// clientLogs and attached to outgoing messages.
/// </summary>
public class ServerController : MonoBehaviour, ILogHandler {
    /// <summary>
    /// Init sets WaitingForConfirmation, then Connecting only when useServer is set, then Done
    /// after the first login completes.
    /// </summary>
    public enum State {
        WaitingForConfirmation,
        Connecting,
        Synchronizing,
        Done
    }

    /// <summary>
    /// When true, ConnectNew skips the dialogue and suspend waits, tolerates battleTime and keeps
    /// the current body instead of applying the server's. A connect that began with it true is torn
    /// down once it turns false.
    /// </summary>
    public static bool forceBattleReconnect = false;

    public Cell<State> state = new Cell<State>();
    public static ServerController instance;
    public LoginType savedLoginType;
    public Dictionary<LoginType, SocialConnector> socialConnectors = new Dictionary<LoginType, SocialConnector>();

    #region Player pregres

    /// <summary>
    /// While true, ConnectNew reuses the stored session and tries connectors that already have a
    /// save without asking the player. It is cleared after a successful session check and set again
    /// by ApplySocialSave.
    /// </summary>
    public volatile bool autoUseLastLogin = true;
    /// <summary>
    /// While true at the selection step, ConnectNew drops any current connector and shows the login
    /// selector. It is set back to true when the server rejects a login.
    /// </summary>
    private bool firstLogin = true;
    public string deviceId = string.Empty;

    #endregion

    #region Connection

    public bool useServer;
    public bool useLocalServer;
    public bool useRemoteBundles;

    /// <summary>
    /// Host part of the URLs built by GetBundleUrl and UrlForRootOfVersion.
    /// </summary>
    public static string bundleUrl = "cdn.example";

    /// <summary>
    /// Unscaled time at which the latest ConnectNew attempt passed its initial waits.
    /// ConnectWrapper uses it to slow down attempts that fail quickly.
    /// </summary>
    private float lastConnectTime;
    /// <summary>
    /// Init blocks while this is true. ConnectNew clears it only after login and body application
    /// succeed.
    /// </summary>
    private bool waitConnection;

    /// <summary>
    /// Logged-in state. The static Connected cell only means the socket is open; this one turns
    /// true at the end of ConnectNew.
    /// </summary>
    public Cell<bool> connected { get; private set; }

    /// <summary>
    /// Requests that TcpTransport close the socket. It is polled every frame of the socket loop and
    /// reset there.
    /// </summary>
    private bool forceDisconnect;

    public Cell<bool> needShowLostConnection { get; private set; }

    /// <summary>
    /// Maximum number of characters of clientLogs attached to one message; see CropSize.
    /// </summary>
    private const int cropSize = 100000;
    /// <summary>
    /// Seconds. Used for the socket send and receive timeouts (times 1000 for milliseconds) and for
    /// how long TcpTransport waits for a connect.
    /// </summary>
    public const int ConnectTimeout = 60;

    public EmptyStream forceDisconnected { get; private set; }

    /// <summary>
    /// Coroutine. Connectors are added with Add, so a second call would throw on the duplicate
    /// keys. Enum.Parse throws if the stored LastLoginType is not a LoginType name.
    /// </summary>
    public IEnumerator Init() {
        Debug.logger.logHandler = this;
        useLocalServer = false;
        var gc = GameController.instance;

        socialConnectors.Add(LoginType.Fb, new FbConnector());
        socialConnectors.Add(LoginType.Vk, new VkConnector());
        socialConnectors.Add(LoginType.Gp, new GpConnector());
        socialConnectors.Add(LoginType.Ok, new OkConnector());
        socialConnectors.Add(LoginType.DeviceId, new DeviceConnector());
        socialConnectors.ForEach(pair => pair.Value.Init());

        state.value = State.WaitingForConfirmation;

        // DeviceId is the default when no login type was ever saved.
        savedLoginType = (LoginType) Enum.Parse(typeof (LoginType),
            PlayerPrefs.GetString("LastLoginType", LoginType.DeviceId.ToString()));

        if (useServer) {
            state.value = State.Connecting;
            GameController.instance.connectionStep.value = ConnectionStep.Connect;

            waitConnection = true;
            // ConnectWrapper loops forever, so Init waits on the waitConnection flag rather than
            // on the coroutine ending.
            GameController.instance.deprecatedProducer.Execute(ConnectWrapper());

            yield return new WaitWhile(() => waitConnection);
        }

        state.value = State.Done;
    }

    /// <summary>
    /// Socket-level state, written only by TcpTransport. Send, WaitForResponse, SendRequests and
    /// PingServer throw or stop when it is false.
    /// </summary>
    public static Cell<bool> Connected { get; private set; }



    /// <summary>
    /// ConnectNew runs inside an Executer that is ticked by hand. Any exception it throws
    /// ("disconnect", "wrong connection", a dropped socket) surfaces in Tick, ends this attempt and
    /// leads to a fresh one.
    /// </summary>
    private IEnumerator ConnectWrapper() {
        StartCoroutine(TcpTransport());

        while (true) {
            GameController.instance.connectionStep.value = ConnectionStep.Connect;
            connected.value = false;
            // When another client took over the account, the next attempt waits for the player to
            // touch the screen.
            if (GameController.instance.anotherClientAuth.value) {
                yield return new WaitForStreamEvent(InputController.instance.anyTouch);
                GameController.instance.anotherClientAuth.value = false;
            }

            Executer executer = new Executer();
            while (!Connected.value) {
                yield return null;
            }

            var process = executer.Execute(ConnectNew());
            // Ends either when the socket drops or when ConnectNew throws.
            while (Connected.value) {
                yield return null;
                try {
                    executer.Tick(Time.deltaTime);
                }
                catch (Exception e) {
                    Debug.LogError(e.Message + e.StackTrace);
                    break;
                }
            }
            // Stopping ConnectNew also stops the ping and send loops, because ConnectNew ticks
            // their runner itself.
            process.Stop();

            StartCoroutine(AnalyticsUtils.instance.SendSyncError());

            connected.value = false;
            // Example: an attempt that started at t=100 and failed at t=104 waits 3 more seconds,
            // while one that failed at t=115 retries at once.
            if (Time.unscaledTime - lastConnectTime < 10) {
                yield return new BattleWait(3);
            }
        }
    }

    /// <summary>
    /// An empty json yields a fresh PrimalBody.Create. The server time offset is stored on the new
    /// body, and date, when given, becomes a temporary overrideNow that is active only while the
    /// body is applied. The method returns true on every path that completes.
    /// </summary>
    public bool ApplyPrimalBody(string json, bool resetNavigation = true, TimeSpan responseServerTimeSpan = new TimeSpan(), bool checkForModify = false, DateTime? date = null) {
        var sw = new Stopwatch();
        sw.Start();
        var newBody = json != string.Empty ? PrimalBody.stringToPrimalBody(json) : PrimalBody.Create();
        sw.Stop();
        Logger.Say("LoadBear took " + sw.ElapsedMilliseconds +" ms");
        newBody.serverTimeDiff = responseServerTimeSpan;
        Debug.LogError("set servertimediff" + responseServerTimeSpan.TotalHours);
        if (date.HasValue) {
            newBody.overrideNow = date.Value + responseServerTimeSpan;
        }

        // Moves message ids past those the body already recorded. Example: lastMessageId 1200 sets
        // the counter to 6200, so the next counted message gets id 6201.
        NetMessage.messageIdCounter = newBody.lastMessageId + 5000;
        var old = GameController.instance.primalBody;
        PrimalBody.ApplyPrimalBody(newBody);
        // Cleared after application so later reads of the body's clock use the real time plus
        // serverTimeDiff.
        newBody.overrideNow = null;

        if (resetNavigation) {
            MainMenu.Reset();
        }

        return true;
    }

    public void applyPrimalbodyClientOnServer() {
        
    }


    /// <summary>
    /// The flag is cached at the start so the final loop can detect a battle reconnect ending while
    /// this attempt is live.
    /// </summary>
    private IEnumerator ConnectNew() {
        var forceBattleReconnectCached = forceBattleReconnect;
        var gc = GameController.instance;
        connected.value = false;

        // Normal reconnects wait until reconnecting is not suspended and no dialogue is active;
        // battle reconnects go straight on.
        if (!forceBattleReconnect) yield return new WaitWhile(() => gc.suspendReconnect.value || DialogueController.inst.stateData.active.value);
        lastConnectTime = Time.unscaledTime;
        Debug.Log("connectnew");
        yield return new WaitWhile(() => !Connected.value);


        var sessionId = PlayerPrefs.GetString("sessionId", string.Empty);
        // A stored session is tried only while automatic login is allowed. A success fixes the
        // connector and skips the save checks.
        if (!string.IsNullOrEmpty(sessionId) && autoUseLastLogin) {
            Send(new CheckSession {
                sessionId = sessionId
            });
            CheckSessionResponse sessionResponse = null;
            // The loop guards the callback. The wait ends after one matching message, and it
            // throws if the socket drops, so this does not hang on a dead connection.
            while (sessionResponse == null) {
                yield return WaitForResponse<CheckSessionResponse>(resp => { sessionResponse = resp; });
            }
            if (sessionResponse.success) {
                firstLogin = false;
                autoUseLastLogin = false;
                // The linked id prefix selects the login type. If no prefix matches,
                // savedLoginType keeps its previous value.
                if (sessionResponse.linkedId.StartsWith("vk_")) {
                    savedLoginType = LoginType.Vk;
                }
                if (sessionResponse.linkedId.StartsWith("gp_")) {
                    savedLoginType = LoginType.Gp;
                }
                if (sessionResponse.linkedId.StartsWith("ok_")) {
                    savedLoginType = LoginType.Ok;
                }
                if (sessionResponse.linkedId.StartsWith("fb_")) {
                    savedLoginType = LoginType.Fb;
                }
                if (sessionResponse.linkedId.StartsWith("uniq_")) {
                    savedLoginType = LoginType.DeviceId;
                }

                PlayerPrefs.SetString("LastLoginType", savedLoginType.ToString());
                currentConnector.value = socialConnectors[savedLoginType];
                currentConnector.value.UseSession(sessionId);
            }
        }

        // On the first login a previously kept connector is discarded, so the save checks or the
        // selector always decide.
        if (firstLogin) {
            currentConnector.value = null;
        }

        // A reconnect during a battle is abandoned unless it is a forced battle reconnect;
        // ConnectWrapper then starts another attempt.
        if (GameController.instance.battleTime.value && !forceBattleReconnect) {
            throw new Exception("disconnect");
        }
        
        // Asks the server whether a save exists for the saved login type's linked id.
        if (currentConnector.value == null) {
            var csr = new CheckSave();
            csr.dbId = socialConnectors[savedLoginType].LinkedSocialId();
            Send(csr);
            CheckSaveResponse checkSaveResponse = null;

            while (checkSaveResponse == null) {
                yield return WaitForResponse<CheckSaveResponse>(resp => { checkSaveResponse = resp; });
            }

            // The saved type is tried first. If it has no save or its login fails, every connector
            // that already has a user id and is Connected is checked in turn, and the first one
            // whose save exists and whose login succeeds is kept.
            if (autoUseLastLogin) {
                var secondCheck = true;
                if (checkSaveResponse.exist) {
                    yield return new CoroProcess(TryUseConnector(socialConnectors[savedLoginType]), null);

                    if (currentConnector.value != null) {
                        secondCheck = false;
                    }
                }

                if (secondCheck) {
                    foreach (var connector in socialConnectors) {
                        if (String.IsNullOrEmpty(connector.Value.userId.value) ||
                             connector.Value.connected.value != ConnectState.Connected) continue;
                        csr = new CheckSave();
                        csr.dbId = connector.Value.LinkedSocialId();
                        Send(csr);
                        checkSaveResponse = null;
                        while (checkSaveResponse == null) {
                            yield return WaitForResponse<CheckSaveResponse>(resp => { checkSaveResponse = resp; });
                        }

                        if (checkSaveResponse.exist) {
                            yield return new CoroProcess(TryUseConnector(connector.Value), null);
                            if (currentConnector.value != null) break;
                        }
                    }
                }
            }
        }

        // Still no connector: wait for the player's choice. currentSocial is the same cell as
        // currentConnector, so a choice made through the bridge lands there. The popup appears
        // only on the first login, but the wait on locker happens either way.
        if (currentConnector.value == null) {
            var bridge = new ServerLoginSelector.ServerDataSync {
                locker = true,
                socialConnectors = socialConnectors,
                currentSocial = currentConnector
            };
            if (firstLogin) {
                PopupController.Show(PopupType.LoginSelector, bridge, true);
            }

            firstLogin = false;
            yield return new WaitWhile(() => bridge.locker);
        }

        // Messages marked DeleteOnReconnect are dropped; the rest travel inside the login request.
        requests = new Queue<NetMessage>(requests.Where(msg => !msg.DeleteOnReconnect()));

        // Snapshot of the ids embedded in the login, so only those are removed after success and
        // messages queued meanwhile are kept.
        var requestIds = requests.Select(message => message.msgId).ToArray();
        var loginTime = DateTime.UtcNow;
        // A stored session produces a LoginMessageSession; otherwise the connector builds its own
        // login request. Both carry the pending messages.
        var loginRequest = string.IsNullOrEmpty(currentConnector.value.session) ? 
        currentConnector.value.GetLoginRequest(requests.ToArray()) : new LoginMessageSession {
            id = currentConnector.value.session,
            messages = requests.ToArray()
        };

        loginRequest.localDateTime = loginTime;
        Send(loginRequest);

        LoginResponse loginResponse = null;
        while (loginResponse == null) {
            yield return WaitForResponse<LoginResponse>(resp => { loginResponse = resp; });
        }

        // Any login error clears the connector and ends the attempt with an exception.
        if (loginResponse.error != StartGameError.NoError) {
            currentConnector.value = null;
            // The next connect shows the login selector again.
            firstLogin = true;
            if (loginResponse.error == StartGameError.Banned) {
            }

            throw new Exception("wrong connection");
        }

        if (GameController.instance.battleTime.value && !forceBattleReconnect) {
            throw new Exception("disconnect");
        }

        // Removes exactly the messages the server has already received through the login request.
        requests = new Queue<NetMessage>(requests.Where(request => !requestIds.Contains(request.msgId)));

        if (!string.IsNullOrEmpty(loginResponse.sessionId)) {
            PlayerPrefs.SetString("sessionId", loginResponse.sessionId);
        }

        // Records whether the server created a new account id for this login.
        currentConnector.value.isNewId.value = loginResponse.isNewId;

        // Detaches listeners from the old body before it is replaced. This is skipped when the
        // attempt began as a battle reconnect, because that body stays.
        if (GameController.instance != null && GameController.instance.primalBody != null && !forceBattleReconnectCached) {
            GameController.instance.primalBody.instanceController.inGameCollector.DisconnectAll();
            GameController.instance.primalBody.traderController.DisconnectTails();
            GameController.instance.primalBody.DisconnectTails();
        }

        // Yields a frame between the connection steps.
        yield return 0;

        GameController.instance.connectionStep.value = ConnectionStep.ApplyBody;
        yield return 0;


        // A forced battle reconnect only restores the socket and the login and keeps the running
        // body.
        if (!forceBattleReconnect) {
            var modify = ApplyPrimalBody(loginResponse.pb, false, loginResponse.serverTimeSpan, true);


            if (modify) {
                var primalBody = GameController.instance.primalBody;
                PopupController.CloseAll();
                needShowLostConnection.value = false;

                // Past the first chapter, while bundle downloads are incomplete, a loader shows
                // progress. Example: progress 0.374 shows the localized "downloading" text
                // followed by " 37%" and fills 0.374 of the bar.
                if (primalBody.currentChapter.value > 0 && WwwLoader.loaddAllWwwProgress < 1) {
                    WwwLoader.speedUpDownload = true;
                    Localization.Localize(gc.loader.caption, "downloading", LocalizationDataType.ui);
                    var localLoading = Localization.GetLocale("downloading", LocalizationDataType.ui);
                    var wasActive = gc.loader.view.activeSelf;
                    if (!wasActive) gc.loader.ShowLoader(true);
                    yield return new WaitWhile(() => {
                        var percent = Mathf.RoundToInt(WwwLoader.loaddAllWwwProgress * 100);
                        gc.loader.caption.text = localLoading + " " + percent + "%";
                        gc.loader.fill.fillAmount = WwwLoader.loaddAllWwwProgress;
                        return WwwLoader.loaddAllWwwProgress < 1;
                    });
                    // Hides the loader only if this code showed it.
                    if (!wasActive) gc.loader.ShowLoader(false);
                }
                
                 
                // The applied body is published to reactiveBody only after the downloads finish.
                GameController.instance.reactiveBody.value = GameController.instance.primalBody;

                MainMenu.ReloadCurrentScreen();

                if (GameController.instance.primalBody.giveFirstLoginReward) {
                    PopupController.Show(PopupType.Congratulations, new CongratulationsInfo {
                        header = "congrats.text",
                        desc = "login.reward.text",
                        count = GameData.instance.battleDesign.loginReward.ToString(),
                        buttonText = "button_ok",
                        icon = "gem_pack_01",
                        tag = TagEnum.shop
                    }, true);
                }
            }
        }

        // Releases Init and remembers which connector succeeded for the next launch.
        waitConnection = false;
        PlayerPrefs.SetString("LastLoginType", currentConnector.value.loginType.ToString());
        // Ping and send loops share this runner. An exception from SendRequests propagates through
        // Tick and ends the attempt.
        var connectRunner = new Executer();
        connected.value = true;
        GameController.instance.connectionStep.value = ConnectionStep.Connected;
        connectRunner.Execute(PingServer());
        connectRunner.Execute(SendRequests());
        while (true) {
            connectRunner.Tick(Time.deltaTime);
            // A battle reconnect that has finished forces the socket closed and throws, so a
            // normal reconnect that applies the server body follows.
            if (forceBattleReconnectCached && !forceBattleReconnect) {
                forceDisconnect = true;
                throw new Exception("force reconnect after force reconnect in battle");
            }
            yield return null;
        }
    }

    /// <summary>
    /// Listens on receavedMessages for the first message of type T, hands it to withResp and
    /// unsubscribes. Only messages parsed after this call are seen. Parsing happens on the
    /// TcpTransport frame, so a response cannot slip in between Send and this call within the same
    /// step.
    /// </summary>
    private object WaitForResponse<T>(Action<T> withResp) where T : NetMessage {
        var executed = false;
        // The single-assignment wrapper lets the listener dispose its own subscription.
        var disp = new CellUtils.SingleAssignmentDisposable();
        disp.Disposable = receavedMessages.Listen(message => {
            if (message is T) {
                withResp(message as T);
                executed = true;
                disp.Dispose();
            }
        });

        // The returned wait throws once the socket closes, which ends the caller's coroutine.
        return new WaitWhile(() => {
            if (!Connected.value) throw new Exception("not connected");
            return !executed;
        });
    }

    /// <summary>
    /// Sends the queue head. Counted messages and pings stay in the queue until an Ok message
    /// arrives, one at a time; any Ok counts, without id matching. Others are dequeued right after
    /// sending. An unacknowledged message remains queued and is resent with the next login.
    /// </summary>
    public IEnumerator SendRequests() {
        // The body is captured once, so acknowledgments stamp lastPingDateTime on the body that
        // was current when the loop started.
        var body = GameController.instance.primalBody;
        while (Connected.value) {
            if (requests.Any()) {
                var request = requests.Peek();
                Send(request);
                if (request.IncreaseCounter() || request is PingMessage) {
                    var receaved = false;
                    var disp = receavedMessages.
                        Where(message => message is Ok).
                        Listen(message => {
                            receaved = true;
                            if (body.lastPingDateTime != null)
                                body.lastPingDateTime.value = body.GetNow();
                        });

                    yield return new WaitWhile(() => Connected.value && !receaved);
                    disp.Dispose();

                    if (!Connected.value) {
                        throw new Exception("disconnected");
                    }
                }
                requests.Dequeue();
            }
            else {
                yield return null;
            }
        }
        // Leaving the loop always means the socket dropped; the exception ends ConnectNew.
        throw new Exception("disconnected");
    }

    /// <summary>
    /// Creates a PingMessage about every 5 unscaled seconds while the socket is open; SendRequests
    /// treats pings as needing an Ok.
    /// </summary>
    public IEnumerator PingServer() {
        while (Connected.value) {
            var time = 0f;
            new PingMessage().Send();
            while (time < 5 && Connected.value) {
                yield return null;
                time += Time.unscaledDeltaTime;
            }
        }
    }

    /// <summary>
    /// Starts the connector's own login and waits for its callback; currentConnector is set only
    /// when that callback reports success.
    /// </summary>
    private IEnumerator TryUseConnector(SocialConnector connectorValue) {
        var inProgress = true;
        var result = false;
        connectorValue.LoginInternal(b => {
            result = b;
            inProgress = false;
        });
        yield return new WaitWhile(() => inProgress);
        if (result) {
            currentConnector.value = connectorValue;
        }
    }

    #endregion

    /// <summary>
    /// Switches the account: logs out the current connector, re-enables automatic login and closes
    /// the socket. The next ConnectNew then logs in with the new connector.
    /// </summary>
    public void ApplySocialSave(SocialConnector connector) {
        if (currentConnector.value != null) currentConnector.value.Logout();
        currentConnector.value = connector;
        savedLoginType = connector.loginType;
        autoUseLastLogin = true;
        forceDisconnect = true;
    }

    #region Bundle Url Service

    public static string GetBundleUrl(string bundleTag) {
        var platform = string.Empty;
        switch (Application.platform) {
            case RuntimePlatform.IPhonePlayer:
            case RuntimePlatform.OSXEditor:
            case RuntimePlatform.OSXPlayer:
                platform = "ios";
                break;
            case RuntimePlatform.WindowsEditor:
            case RuntimePlatform.Android:
                platform = "android";
                break;
            default:
                throw new ArgumentOutOfRangeException();
        }
        var url =
            string.Format("http://{0}/v{3}/{1}/{4}/{2}", bundleUrl, platform,
                bundleTag, 43, InstanceLoader.bundleType).ToLower();
        Debug.Log(url);
        return url;
    }

    public static string UrlForRootOfVersion(string uri) {
        var platform = string.Empty;
        switch (Application.platform) {
            case RuntimePlatform.IPhonePlayer:
            case RuntimePlatform.OSXEditor:
            case RuntimePlatform.OSXPlayer:
                platform = "ios";
                break;
            case RuntimePlatform.WindowsEditor:
            case RuntimePlatform.Android:
                platform = "android";
                break;
            default:
                throw new ArgumentOutOfRangeException();
        }
        var url = string.Format("http://{0}/v{1}/{2}/{3}", bundleUrl, 43, platform, uri).ToLower();
        return url;
    }

    #endregion

    /// <summary>
    /// Static, so it relies on instance set in Awake. It persists the login type, logs out any
    /// previous connector and writes the connector's linked id into the body.
    /// </summary>
    public static void UseConnector(SocialConnector connector, PrimalBody primalBody) {
        PlayerPrefs.SetString("LastLoginType", connector.loginType.ToString());
        instance.savedLoginType = connector.loginType;
        if (instance.currentConnector.value != null) instance.currentConnector.value.Logout();
        instance.currentConnector.value = connector;
        primalBody.linkedSocial.value = connector.LinkedSocialId();
    }

    #region Communication

    /// <summary>
    /// Send buffer written by Send on the main thread and compacted by the send callback on a
    /// socket thread; writeLocker guards both. A frame that does not fit in bufSize makes BlockCopy
    /// throw.
    /// </summary>
    protected static readonly byte[] sendBuffer = new byte[bufSize];
    protected static object writeLocker = new object();
    protected static byte[] receiveBuffer = new byte[bufSize];
    /// <summary>
    /// writeOffset counts bytes queued but not yet sent; readOffset counts bytes received but not
    /// yet parsed.
    /// </summary>
    protected static volatile int writeOffset;
    protected static volatile int readOffset;
    /// <summary>
    /// Keep at most one BeginSend and one BeginReceive outstanding; each callback clears its flag.
    /// </summary>
    private volatile bool writeInProgress;
    private volatile bool readInProgress;
    /// <summary>
    /// Set by the receive callback when bytes arrived. Parsing runs only while no receive is in
    /// flight, so readOffset is not moved by both at once.
    /// </summary>
    private volatile bool needCheckEvents;
    protected static int SendInRow;
    protected static int MessageSuccessCounter;

    private const int bufSize = 600000;

    private byte[] tmp = new byte[1];

    /// <summary>
    /// Outgoing messages awaiting delivery. SendNetMessage appends, SendRequests drains and
    /// ConnectNew filters and embeds them in the login.
    /// </summary>
    Queue<NetMessage> requests = new Queue<NetMessage>();
    /// <summary>
    /// Every parsed incoming message is published here after its ExecuteAutoAtClient runs.
    /// </summary>
    public Stream<NetMessage> receavedMessages = new Stream<NetMessage>();

    public Cell<SocialConnector> currentConnector = new Cell<SocialConnector>();

    /// <summary>
    /// Only counted messages get a new id. Each non-ping message carries the cropped client log and
    /// the body logger's log, and both are cleared afterwards so each entry is sent once. The
    /// message is only queued; SendRequests writes it to the socket.
    /// </summary>
    public void SendNetMessage(NetMessage message) {
        if (message.IncreaseCounter()) message.msgId = ++NetMessage.messageIdCounter;
        if (!(message is PingMessage)) {
            message.fullClientLog = CropSize(clientLogs.ToString());
            message.log = GameController.instance.primalBody.logger.GetLog(true);
            GameController.instance.primalBody.logger.Clear();
            clientLogs.Length = 0;
        }
        requests.Enqueue(message);
    }

    /// <summary>
    /// Example: a 100250-character log becomes its first 100000 characters followed by "dropped
    /// 250".
    /// </summary>
    private static string CropSize(string str) {
        if (str.Length > cropSize) {
            var currentSize = str.Length;
            return str.Substring(0, cropSize) + "dropped " + (currentSize - cropSize);
        }
        return str;
    }

    public void LinkToDevice(PrimalBody primalBody) {
        LinkToSocial(socialConnectors[LoginType.DeviceId], primalBody);
    }

    /// <summary>
    /// AlreadyExist lets the player choose between accounts; Success and AlreadyLinked switch to
    /// the connector; TokenInvalid and other results do nothing.
    /// </summary>
    public void LinkToSocial(SocialConnector connector, PrimalBody primalBody) {
        connector.Link(response => {
            switch (response.linkResult) {
                case LinkResult.AlreadyExist:
                    PopupController.Show(PopupType.ChooseAccount, new object[] {response, connector}, true);
                    break;
                case LinkResult.Success:
                case LinkResult.AlreadyLinked:
                    UseConnector(connector, primalBody);
                    break;
                case LinkResult.TokenInvalid:
                    break;
            }
        });
    }

    /// <summary>
    /// Socket loop. Each pass resets the offsets and flags, discarding unsent and unparsed bytes of
    /// the old socket; queued requests survive in requests. After a disconnect it waits 1 second
    /// and reconnects.
    /// </summary>
    private IEnumerator TcpTransport() {
        while (true) {
            connected.value = false;

            writeOffset = 0;
            readOffset = 0;
            writeInProgress = false;
            readInProgress = false;
            Connected.value = false;
            var ip = Application.isEditor && useLocalServer
                ? "127.0.0.1"
                : PrimalBody.remoteUrl;
            // IPAddress.Parse needs an IP literal; any other remoteUrl throws here.
            IPAddress ipAddress = IPAddress.Parse(ip);
            IPEndPoint remoteEP = new IPEndPoint(ipAddress, PrimalBody.port);

            var socket = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp) {
                SendBufferSize = 250000,
                ReceiveBufferSize = 250000,
                SendTimeout = ConnectTimeout*1000,
                ReceiveTimeout = ConnectTimeout*1000,
            };


            var connecting = true;
            IAsyncResult connectAsyncResult = null;
            try {
                // The callback clears connecting whether the connect succeeded or failed.
                connectAsyncResult = socket.BeginConnect(remoteEP, ar => connecting = false, socket);
            }
            catch (Exception e) {
                // Goes on to the wait below the failed connect, so the loop does not spin.
                socket.Close();
                connecting = false;
            }
            var t = 0f;
            // Stops waiting after ConnectTimeout seconds of game time even if the callback never
            // fires.
            yield return new UnityEngine.WaitWhile(() => {
                t += Time.deltaTime;
                if (t > ConnectTimeout) return false;
                return connecting;
            });

            // A socket that is not connected covers refusal, timeout and a failed BeginConnect;
            // the loop retries after 3 seconds.
            if (socket.Connected) {
                try {
                    socket.EndConnect(connectAsyncResult);
                }
                catch (Exception e) {
                    continue;
                }
            }
            else {
                socket.Close();
                connected.value = false;
                yield return new WaitForSeconds(3);
                continue;
            }

            Connected.value = true;
            needCheckEvents = false;
            // Runs once per frame: probe, flush, parse, post a receive, then honour
            // forceDisconnect.
            while (socket.Connected) {
                // A zero-byte non-blocking send probes the connection. Any socket error other than
                // would-block means it is gone; the finally block restores the previous blocking
                // mode.
                var blockingState = socket.Blocking;
                try {
                    var tmp1 = new byte[1];
                    socket.Blocking = false;
                    socket.Send(tmp1, 0, 0);
                }
                catch (SocketException e) {
                    // 10035 == WSAEWOULDBLOCK
                    if (!e.NativeErrorCode.Equals(10035)) {
                        Debug.Log("forced disconnect");
                        break;
                    }
                }
                finally {
                    socket.Blocking = blockingState;
                }

                // Sends everything buffered. The callback shifts unsent bytes to the front under
                // the lock. Example: writeOffset 900 and sent 600 move the remaining 300 bytes to
                // index 0 and leave writeOffset at 300. Bytes appended by Send during the send are
                // kept, because the shift uses the current writeOffset.
                if (!writeInProgress && writeOffset > 0) {
                    try {
                        writeInProgress = true;
                        socket.BeginSend(sendBuffer, 0, writeOffset, SocketFlags.None, ar => {
                            SocketError error;
                            var sent = socket.EndSend(ar, out error);
                            lock (writeLocker) {
                                try {
                                    if (writeOffset - sent > 0) {
                                        Buffer.BlockCopy(sendBuffer, sent, sendBuffer, 0, writeOffset - sent);
                                    }
                                    writeOffset -= sent;
                                }
                                catch (Exception e) {
                                    Debug.LogError("block copy error " + e.Message);
                                }
                            }
                            writeInProgress = false;
                        }, null);
                    }
                    catch (Exception e) {
                        Debug.LogError(e.Message);
                        break;
                    }
                }

                if (!readInProgress && needCheckEvents) {
                    try {
                        CheckForEvents();
                        needCheckEvents = false;
                    }
                    catch (ForceDisconnectException e) {
                        AnalyticsUtils.DisconectException();
                        Debug.LogError(e.Message + e.StackTrace);
                        break;
                    }
                    catch (Exception e) {
                        Debug.LogError(e.Message + e.StackTrace);
                        break;
                    }
                }

                // A receive is posted only when more than 1000 bytes of receiveBuffer are free
                // after readOffset.
                if (!readInProgress) {
                    readInProgress = true;
                    if (bufSize - readOffset > 1000) {
                        socket.BeginReceive(receiveBuffer, readOffset, bufSize - readOffset, SocketFlags.None, ar => {
                            SocketError error;
                            var count = socket.EndReceive(ar, out error);
                            // Zero bytes without an aborted operation means the peer closed the
                            // connection, so the socket loop is told to disconnect.
                            if (count == 0 && error != SocketError.OperationAborted) {
                                Debug.LogError("connection dropped " + error);
                                forceDisconnect = true;
                            }
                            else {
                                needCheckEvents = true;
                            }
                            readOffset += count;
                            readInProgress = false;
                        }, null);
                    }
                }

                if (forceDisconnect) {
                    Debug.Log("force disconnect");
                    forceDisconnect = false;
                    break;
                }
                yield return 0;
            }

            try {
                socket.Close();
            }
            catch (Exception e) {
                Debug.LogError(e.Message);
            }

            // Both cells drop so ConnectWrapper and pending waits see the loss.
            Connected.value = false;
            connected.value = false;
            yield return new WaitForSeconds(1f);
        }
    }

    /// <summary>
    /// Frame layout: a 4-byte length from BitConverter in machine byte order, then the UTF-8 JSON.
    /// Example: 120 bytes of JSON append 124 bytes. It bypasses the request queue and is used
    /// directly for the handshake messages.
    /// </summary>
    public void Send(NetMessage message) {
        if (!Connected.value) throw new Exception("not connected");
        var data = JsonConvert.SerializeObject(message, NetMessage.jsonSettings);
        var requestBytes = Encoding.UTF8.GetBytes(data);
        var headerBytes = BitConverter.GetBytes(requestBytes.Length);
        var totalLen = headerBytes.AsEnumerable().Concat(requestBytes).ToArray();
        lock (writeLocker) {
            Buffer.BlockCopy(totalLen, 0, sendBuffer, writeOffset, totalLen.Length);
            writeOffset += totalLen.Length;
        }
    }

    /// <summary>
    /// Parses whole frames from the start of receiveBuffer and moves any partial tail to the front.
    /// Example: 130 bytes with a first length of 100 parse bytes 4 to 103. The next length of 50
    /// needs more than the 22 bytes left, so the 26 remaining bytes move to index 0 and readOffset
    /// becomes 26. Deserialization errors propagate and drop the connection.
    /// </summary>
    private void CheckForEvents() {
        var length = readOffset;
        readOffset = 0;
        int blockSize;
        int supposateReadOffset = 0;
        while (true) {
            // At least five bytes must remain: the 4-byte header plus one byte.
            if (readOffset > length - 5) break;
            blockSize = BitConverter.ToInt32(receiveBuffer, readOffset);
            if (length - readOffset - 4 < blockSize) break;
            readOffset += 4;

            var data = Encoding.UTF8.GetString(receiveBuffer, readOffset, blockSize);
            readOffset += blockSize;
            var message = JsonConvert.DeserializeObject<NetMessage>(data, NetMessage.jsonSettings);
            message.ExecuteAutoAtClient();
            receavedMessages.Send(message);
            supposateReadOffset = readOffset;
        }
        readOffset = length - supposateReadOffset;
        if (supposateReadOffset > 0) Buffer.BlockCopy(receiveBuffer, supposateReadOffset, receiveBuffer, 0, length - supposateReadOffset);
    }

    #endregion

    /// <summary>
    /// Filled by LogFormat and LogException and drained into each non-ping message by
    /// SendNetMessage.
    /// </summary>
    private StringBuilder clientLogs = new StringBuilder();

    private UnityEngine.ILogHandler defaultLogHandler = UnityEngine.Debug.logger.logHandler;

    /// <summary>
    /// One line per entry: log type, context, then the formatted text. Entries go only into
    /// clientLogs.
    /// </summary>
    public void LogFormat(LogType logType, Object context, string format, params object[] args) {
        clientLogs.AppendFormat("{0} {1} {2}\n", logType, context, string.Format(format, args));
    }

    public void LogException(Exception exception, Object context) {
        clientLogs.AppendFormat("{0} {1} {2}\n", exception.Message, exception.StackTrace, context);
    }

    /// <summary>
    /// Sets instance and creates the cells before Init or any coroutine uses them.
    /// </summary>
    private void Awake() {
        instance = this;
        needShowLostConnection = new Cell<bool>();
        forceDisconnected = new EmptyStream();
        connected = new Cell<bool>();
        ServerController.Connected = new Cell<bool>();
    }

    private bool needCheckSave = true;
}
