// Stand-in for PUN classic's PhotonNetwork: one client in process; "online" and offline both run here, this client is master.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.SceneManagement;

public static class PhotonNetwork
{
    public const int MAX_VIEW_IDS = 1000;

    /// <summary>
    /// Error code PUN reports with OnPhotonRandomJoinFailed when no room is open.
    /// </summary>
    private const short NoRandomMatchFound = 32760;

    private static bool isOfflineMode;
    private static ClientState state;
    private static Room currentRoom;
    private static PhotonPlayer localPlayer;

    /// <summary>
    /// Callbacks and state changes waiting for the next frame, so that they never run inside the call that caused them.
    /// </summary>
    private static List<Action> pending = new List<Action>();

    private static readonly List<PhotonView> views = new List<PhotonView>();
    private static readonly Dictionary<int, int> lastViewSubId = new Dictionary<int, int>();
    private static readonly Dictionary<int, object[]> instantiationData = new Dictionary<int, object[]>();
    private static readonly Dictionary<Type, Dictionary<string, MethodInfo[]>> methodCache = new Dictionary<Type, Dictionary<string, MethodInfo[]>>();

    static PhotonNetwork()
    {
        ResetState();
        EngineHost.Resetting += ResetState;
        EngineHost.BeforeUpdate += OnBeforeUpdate;
    }

    private static void ResetState()
    {
        isOfflineMode = false;
        state = ClientState.PeerCreated;
        currentRoom = null;
        localPlayer = new PhotonPlayer(true);
        pending = new List<Action>();
        views.Clear();
        lastViewSubId.Clear();
        instantiationData.Clear();
        autoJoinLobby = true;
        automaticallySyncScene = false;
        isMessageQueueRunning = true;
        insideLobby = false;
    }

    // ---- state ----

    public static bool autoJoinLobby { get; set; }

    public static bool automaticallySyncScene { get; set; }

    /// <summary>
    /// Only stored here: pending callbacks and RunViewUpdate run whatever its value, while PUN
    /// stops dispatching incoming messages and RPCs while it is false.
    /// </summary>
    public static bool isMessageQueueRunning { get; set; }

    public static bool insideLobby { get; private set; }

    public static PhotonPlayer player
    {
        get { return localPlayer; }
    }

    public static string playerName
    {
        get { return localPlayer.name; }
        set { localPlayer.name = value; }
    }

    internal static int LocalPlayerId
    {
        get { return (isOfflineMode || currentRoom != null) ? 1 : -1; }
    }

    public static PhotonPlayer[] playerList
    {
        get { return (isOfflineMode || currentRoom != null) ? new[] { localPlayer } : new PhotonPlayer[0]; }
    }

    public static bool isMasterClient
    {
        get { return isOfflineMode || currentRoom != null; }
    }

    public static bool inRoom
    {
        get { return currentRoom != null; }
    }

    public static Room room
    {
        get { return currentRoom; }
    }

    public static bool connected
    {
        get
        {
            if (isOfflineMode) return true;
            return state != ClientState.PeerCreated && state != ClientState.Disconnected
                && state != ClientState.ConnectingToMasterserver;
        }
    }

    public static ClientState connectionStateDetailed
    {
        get
        {
            if (isOfflineMode) return currentRoom != null ? ClientState.Joined : ClientState.ConnectedToMaster;
            return state;
        }
    }

    /// <summary>
    /// Setting true leads to OnConnectedToMaster on a later frame; setting false drops the offline room.
    /// </summary>
    public static bool offlineMode
    {
        get { return isOfflineMode; }
        set
        {
            if (value == isOfflineMode) return;

            if (value && connected)
            {
                Debug.LogError("Can't start OFFLINE mode while connected!");
                return;
            }

            isOfflineMode = value;
            currentRoom = null;
            if (isOfflineMode)
            {
                // PUN sends OnConnectedToMaster inside this setter; here it waits for the next
                // frame, after the caller has returned.
                Later(() => SendMonoMessage("OnConnectedToMaster"));
            }
        }
    }

    // ---- connection and rooms ----

    /// <summary>
    /// On a later frame: OnConnectedToPhoton, OnConnectedToMaster, then (autoJoinLobby) OnJoinedLobby.
    /// </summary>
    public static bool ConnectUsingSettings(string gameVersion)
    {
        if (isOfflineMode)
        {
            Debug.LogWarning("ConnectUsingSettings() disabled the offline mode. No longer offline.");
            offlineMode = false;
        }

        if (state != ClientState.PeerCreated && state != ClientState.Disconnected)
        {
            Debug.LogWarning("ConnectUsingSettings() failed. Can only connect while in state 'Disconnected'. Current state: " + state);
            return false;
        }

        state = ClientState.ConnectingToMasterserver;
        Later(() =>
        {
            state = ClientState.ConnectedToMaster;
            SendMonoMessage("OnConnectedToPhoton");
            SendMonoMessage("OnConnectedToMaster");
            if (autoJoinLobby)
            {
                state = ClientState.JoinedLobby;
                insideLobby = true;
                SendMonoMessage("OnJoinedLobby");
            }
        });
        return true;
    }

    /// <summary>
    /// Online there is never an open room, so this fails (OnPhotonRandomJoinFailed) on a later frame.
    /// Offline it joins the offline room (OnJoinedRoom).
    /// </summary>
    public static bool JoinRandomRoom()
    {
        if (isOfflineMode)
        {
            EnterOfflineRoom("offline room", false);
            return true;
        }

        if (!CanJoinOrCreate("JoinRandomRoom")) return false;

        Later(() =>
        {
            var codeAndMsg = new object[] { NoRandomMatchFound, "No match found" };
            SendMonoMessage("OnPhotonRandomJoinFailed", new object[] { codeAndMsg });
        });
        return true;
    }

    /// <summary>
    /// On a later frame this client is in the new room, its master and player 1: OnCreatedRoom then OnJoinedRoom.
    /// </summary>
    public static bool CreateRoom(string roomName)
    {
        if (isOfflineMode)
        {
            EnterOfflineRoom(roomName, true);
            return true;
        }

        if (!CanJoinOrCreate("CreateRoom")) return false;

        state = ClientState.Joining;
        Later(() =>
        {
            currentRoom = new Room(roomName ?? Guid.NewGuid().ToString(), false);
            insideLobby = false;
            state = ClientState.Joined;
            SendMonoMessage("OnCreatedRoom");
            SendMonoMessage("OnJoinedRoom");
        });
        return true;
    }

    private static bool CanJoinOrCreate(string operation)
    {
        if (currentRoom != null || (state != ClientState.ConnectedToMaster && state != ClientState.JoinedLobby))
        {
            Debug.LogError(operation + " failed. Client is not on Master Server or not yet ready to call operations. Current state: " + state);
            return false;
        }
        return true;
    }

    private static void EnterOfflineRoom(string roomName, bool created)
    {
        // Offline, PUN sends OnCreatedRoom and OnJoinedRoom before JoinRandomRoom or CreateRoom
        // returns; here they come on the next frame.
        Later(() =>
        {
            currentRoom = new Room(roomName ?? "offline room", true);
            if (created) SendMonoMessage("OnCreatedRoom");
            SendMonoMessage("OnJoinedRoom");
        });
    }

    /// <summary>
    /// Leaves the room and the connection at once (offline mode ends too); OnLeftRoom (if in a room) and
    /// OnDisconnectedFromPhoton follow on a later frame.
    /// </summary>
    public static void Disconnect()
    {
        if (!isOfflineMode && (state == ClientState.PeerCreated || state == ClientState.Disconnected)) return;

        var wasInRoom = currentRoom != null;
        isOfflineMode = false;
        currentRoom = null;
        insideLobby = false;
        state = ClientState.Disconnected;
        pending.Clear();
        Later(() =>
        {
            if (wasInRoom) SendMonoMessage("OnLeftRoom");
            SendMonoMessage("OnDisconnectedFromPhoton");
        });
    }

    /// <summary>
    /// Only loads the scene: unlike PUN, it neither pauses the message queue nor, with
    /// automaticallySyncScene, writes the level into the room's properties for other clients.
    /// </summary>
    public static void LoadLevel(string levelName)
    {
        SceneManager.LoadScene(levelName);
    }

    // ---- instantiation ----

    public static GameObject Instantiate(string prefabName, Vector3 position, Quaternion rotation, byte group)
    {
        return Instantiate(prefabName, position, rotation, group, null);
    }

    public static GameObject Instantiate(string prefabName, Vector3 position, Quaternion rotation, byte group, object[] data)
    {
        if (!isOfflineMode && currentRoom == null)
        {
            Debug.LogError("Failed to Instantiate prefab: " + prefabName + ". Client should be in a room. Current connectionStateDetailed: " + connectionStateDetailed);
            return null;
        }
        // The group argument goes no further; PUN sends the instantiation to that interest group.
        return DoInstantiate(prefabName, position, rotation, localPlayer.ID, data);
    }

    /// <summary>
    /// A scene object: owner 0, so it is mine while this client is master.
    /// </summary>
    public static GameObject InstantiateSceneObject(string prefabName, Vector3 position, Quaternion rotation, byte group, object[] data)
    {
        if (!isMasterClient)
        {
            Debug.LogError("Failed to InstantiateSceneObject prefab: " + prefabName + ". Client should be the Master Client. Current connectionStateDetailed: " + connectionStateDetailed);
            return null;
        }
        return DoInstantiate(prefabName, position, rotation, 0, data);
    }

    /// <summary>
    /// Like PUN: the prefab's PhotonView gets its id before the copy, so the copy's Awake already sees
    /// viewID, ownerId and instantiationData; then OnPhotonInstantiate goes to the copy's components.
    /// </summary>
    private static GameObject DoInstantiate(string prefabName, Vector3 position, Quaternion rotation, int ownerId, object[] data)
    {
        var prefab = Resources.Load<GameObject>(prefabName);
        if (prefab == null)
        {
            Debug.LogError("PhotonNetwork error: Could not Instantiate the prefab [" + prefabName + "]. Please verify you have this gameobject in a Resources folder.");
            return null;
        }

        var prefabView = prefab.GetComponent<PhotonView>();
        // A prefab without a PhotonView gets one added to the asset here, where PUN logs an error
        // and returns null.
        if (prefabView == null)
        {
            prefabView = prefab.AddComponent<PhotonView>();
        }

        var viewId = AllocateViewID(ownerId);
        instantiationData[viewId] = data;

        prefabView.viewID = viewId;
        prefabView.instantiationId = viewId;
        prefabView.isRuntimeInstantiated = true;
        GameObject go;
        try
        {
            go = (GameObject)UnityEngine.Object.Instantiate(prefab, position, rotation);
        }
        finally
        {
            prefabView.viewID = 0;
            prefabView.instantiationId = 0;
            prefabView.isRuntimeInstantiated = false;
        }

        var view = go.GetComponent<PhotonView>();
        view.viewID = viewId;
        view.instantiationId = viewId;
        view.isRuntimeInstantiated = true;
        view.instantiationData = data;
        instantiationData.Remove(viewId);
        RegisterView(view);

        // The timestamp is the local Time.time, where PUN gives the server time at which the
        // message was sent.
        var info = new PhotonMessageInfo(localPlayer, Time.time, view);
        foreach (var behaviour in go.GetComponents<UnityEngine.MonoBehaviour>())
        {
            InvokeByName(behaviour, "OnPhotonInstantiate", new object[] { info });
        }

        return go;
    }

    internal static object[] FindInstantiationData(int instantiationId)
    {
        object[] data;
        return instantiationData.TryGetValue(instantiationId, out data) ? data : null;
    }

    public static void Destroy(GameObject targetGo)
    {
        var view = targetGo == null ? null : targetGo.GetComponent<PhotonView>();
        if (view == null)
        {
            Debug.LogError("Failed to 'network-remove' GameObject because has no PhotonView components: " + targetGo);
            return;
        }
        if (!view.isMine && !isMasterClient)
        {
            Debug.LogError("Failed to 'network-remove' GameObject. Client is neither owner nor masterClient taking over for owner who left: " + view);
            return;
        }
        // Only destroys the object locally; PUN also tells the other clients and clears the
        // object's buffered instantiation and RPCs.
        UnityEngine.Object.Destroy(targetGo);
    }

    /// <summary>
    /// Master only: destroys every object made by Instantiate / InstantiateSceneObject.
    /// </summary>
    public static void DestroyAll()
    {
        if (!isMasterClient)
        {
            Debug.LogError("Couldn't call DestroyAll() as only the master client is allowed to call this.");
            return;
        }
        foreach (var view in views.ToArray())
        {
            if (view != null && view.isRuntimeInstantiated)
            {
                UnityEngine.Object.Destroy(view.gameObject);
            }
        }
    }

    /// <summary>
    /// No RPC is buffered here, so there is nothing to remove.
    /// </summary>
    public static void RemoveRPCs(PhotonPlayer targetPlayer)
    {
    }

    // ---- views ----

    internal static int AllocateViewID(int ownerId)
    {
        int last;
        lastViewSubId.TryGetValue(ownerId, out last);
        for (var i = 0; i < MAX_VIEW_IDS - 1; i++)
        {
            last = last % (MAX_VIEW_IDS - 1) + 1;
            var id = ownerId * MAX_VIEW_IDS + last;
            if (FindView(id) == null && !instantiationData.ContainsKey(id))
            {
                lastViewSubId[ownerId] = last;
                return id;
            }
        }
        throw new InvalidOperationException("AllocateViewID() failed. No more viewIDs for player " + ownerId);
    }

    internal static void RegisterView(PhotonView view)
    {
        if (!views.Contains(view)) views.Add(view);
    }

    internal static void UnregisterView(PhotonView view)
    {
        views.Remove(view);
    }

    internal static PhotonView FindView(int viewID)
    {
        foreach (var view in views)
        {
            if (view != null && view.viewID == viewID) return view;
        }
        return null;
    }

    // ---- RPC ----

    /// <summary>
    /// All / AllBuffered / AllViaServer / AllBufferedViaServer / MasterClient run here at once; Others and
    /// OthersBuffered run nowhere (there is no other client).
    /// </summary>
    internal static void RPC(PhotonView view, string methodName, PhotonTargets target, object[] parameters)
    {
        if (!isOfflineMode && currentRoom == null)
        {
            Debug.LogWarning("RPC method '" + methodName + "' not sent: not in a room (and not offline).");
            return;
        }
        if (view.viewID == 0)
        {
            Debug.LogError("Illegal view ID:0 method: " + methodName);
            return;
        }
        if (target == PhotonTargets.Others || target == PhotonTargets.OthersBuffered) return;
        if (target == PhotonTargets.MasterClient && !isMasterClient) return;

        ExecuteRpc(view, methodName, parameters ?? new object[0]);
    }

    /// <summary>
    /// Calls each [PunRPC] method of that name (any access level) on every component of the view's
    /// GameObject whose parameters fit; a last PhotonMessageInfo parameter is filled in.
    /// </summary>
    private static void ExecuteRpc(PhotonView view, string methodName, object[] args)
    {
        var info = new PhotonMessageInfo(localPlayer, Time.time, view);
        var found = false;
        foreach (var behaviour in view.gameObject.GetComponents<UnityEngine.MonoBehaviour>())
        {
            if (behaviour == null) continue;
            foreach (var method in FindMethods(behaviour.GetType(), methodName))
            {
                if (!method.IsDefined(typeof(PunRPC), true)) continue;

                var ps = method.GetParameters();
                object[] callArgs = null;
                if (ps.Length == args.Length && Fits(ps, args, args.Length))
                {
                    callArgs = args;
                }
                else if (ps.Length == args.Length + 1 && ps[ps.Length - 1].ParameterType == typeof(PhotonMessageInfo) && Fits(ps, args, args.Length))
                {
                    callArgs = args.Concat(new object[] { info }).ToArray();
                }
                if (callArgs == null) continue;

                found = true;
                Invoke(method, behaviour, callArgs);
            }
        }

        if (!found)
        {
            Debug.LogError("PhotonView with ID " + view.viewID + " has no method \"" + methodName + "\" marked with the [PunRPC](C#) or @PunRPC(JS) property! Args: "
                + string.Join(", ", args.Select(a => a == null ? "null" : a.GetType().Name).ToArray()));
        }
    }

    private static bool Fits(ParameterInfo[] ps, object[] args, int count)
    {
        for (var i = 0; i < count; i++)
        {
            var type = ps[i].ParameterType;
            if (args[i] == null ? type.IsValueType : !type.IsInstanceOfType(args[i])) return false;
        }
        return true;
    }

    // ---- callbacks by name ----

    private static void Later(Action action)
    {
        pending.Add(action);
    }

    private static void OnBeforeUpdate()
    {
        var due = pending;
        pending = new List<Action>();
        foreach (var action in due)
        {
            action();
        }

        RunViewUpdate();
    }

    /// <summary>
    /// Sends a PUN callback to every MonoBehaviour of the active objects: each method of that name (any
    /// access level, declared in the class or a base) is called with the arguments when its parameters
    /// fit them, or with none when it has none.
    /// </summary>
    internal static void SendMonoMessage(string methodName, params object[] args)
    {
        foreach (var behaviour in UnityEngine.Object.FindObjectsOfType<UnityEngine.MonoBehaviour>())
        {
            if (behaviour == null) continue;
            InvokeByName(behaviour, methodName, args);
        }
    }

    private static void InvokeByName(UnityEngine.MonoBehaviour behaviour, string methodName, object[] args)
    {
        foreach (var method in FindMethods(behaviour.GetType(), methodName))
        {
            var ps = method.GetParameters();
            if (ps.Length == 0)
            {
                Invoke(method, behaviour, null);
            }
            else if (ps.Length == args.Length && Fits(ps, args, args.Length))
            {
                Invoke(method, behaviour, args);
            }
        }
    }

    private static void Invoke(MethodInfo method, object target, object[] args)
    {
        try
        {
            method.Invoke(target, args);
        }
        catch (TargetInvocationException e)
        {
            Debug.LogException(e.InnerException);
        }
    }

    private static MethodInfo[] FindMethods(Type type, string methodName)
    {
        Dictionary<string, MethodInfo[]> byName;
        if (!methodCache.TryGetValue(type, out byName))
        {
            byName = new Dictionary<string, MethodInfo[]>();
            methodCache.Add(type, byName);
        }

        MethodInfo[] methods;
        if (!byName.TryGetValue(methodName, out methods))
        {
            var found = new List<MethodInfo>();
            var seen = new HashSet<MethodInfo>();
            for (var t = type; t != null && t != typeof(UnityEngine.MonoBehaviour); t = t.BaseType)
            {
                foreach (var m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (m.Name != methodName || m.IsGenericMethodDefinition) continue;
                    // An override and the virtual it overrides are one method.
                    if (seen.Add(m.GetBaseDefinition())) found.Add(m);
                }
            }
            methods = found.ToArray();
            byName.Add(methodName, methods);
        }
        return methods;
    }

    // ---- serialization ----

    /// <summary>
    /// Every frame, each view that is mine has its observed components write through OnPhotonSerializeView.
    /// Nobody reads the stream: there is no other client.
    /// </summary>
    private static void RunViewUpdate()
    {
        // PUN calls OnPhotonSerializeView at sendRateOnSerialize, ten times a second by default,
        // not every frame.
        foreach (var view in views.ToArray())
        {
            if (view == null || !view.isMine || view.synchronization == ViewSynchronization.Off) continue;
            if (view.ObservedComponents == null || view.ObservedComponents.Count == 0) continue;

            var stream = new PhotonStream(true, null);
            var info = new PhotonMessageInfo(localPlayer, Time.time, view);
            foreach (var component in view.ObservedComponents)
            {
                if (component == null) continue;
                // A copy made by Object.Instantiate may still point at the prefab's component.
                var observed = component.gameObject == view.gameObject ? component : view.GetComponent(component.GetType());
                if (observed == null) continue;
                foreach (var method in FindMethods(observed.GetType(), "OnPhotonSerializeView"))
                {
                    var ps = method.GetParameters();
                    if (ps.Length == 2 && ps[0].ParameterType == typeof(PhotonStream) && ps[1].ParameterType == typeof(PhotonMessageInfo))
                    {
                        Invoke(method, observed, new object[] { stream, info });
                    }
                }
            }
        }
    }
}
