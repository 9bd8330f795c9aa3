// Stand-in for Unity Netcode for GameObjects (Unity.Netcode) in host mode: this one process is the
// server and a client at once, so [ServerRpc] and [ClientRpc] methods simply run their body where
// they are called, as a host does with both.
using System;
using System.Linq;
using UnityEngine;

namespace Unity.Netcode
{
    [AttributeUsage(AttributeTargets.Method)]
    public class ServerRpcAttribute : Attribute
    {
        public bool RequireOwnership = true;
    }

    [AttributeUsage(AttributeTargets.Method)]
    public class ClientRpcAttribute : Attribute { }

    public class NetworkManager : MonoBehaviour
    {
        public static NetworkManager Singleton { get; private set; }

        public bool IsHost, IsServer;
        public ulong LocalClientId;

        private void Awake() => Singleton = this;

        public bool StartHost() => IsHost = IsServer = true;
    }

    public class NetworkObject : MonoBehaviour
    {
        public ulong OwnerClientId;

        public bool IsSpawned { get; private set; }

        /// <summary>Marks the object spawned and calls OnNetworkSpawn on the behaviours it carries,
        /// on its object and children.</summary>
        public void Spawn(bool destroyWithScene = false)
        {
            // No server check and no running NetworkManager are needed. Netcode throws when a
            // client tries to spawn an object.
            IsSpawned = true;
            foreach (var b in Behaviours()) b.OnNetworkSpawn();
        }

        public void Despawn(bool destroy = true)
        {
            if (!IsSpawned) return;
            IsSpawned = false;
            foreach (var b in Behaviours()) b.OnNetworkDespawn();
            if (destroy) Destroy(gameObject);
        }

        NetworkBehaviour[] Behaviours() => GetComponentsInChildren<NetworkBehaviour>(true).Where(b => b.NetworkObject == this).ToArray();

        private void OnDestroy() => Despawn(false);
    }

    public class NetworkBehaviour : MonoBehaviour
    {
        static NetworkManager Manager => NetworkManager.Singleton;

        public bool IsHost => Manager != null && Manager.IsHost;

        public bool IsServer => Manager != null && Manager.IsServer;

        public bool IsOwner => NetworkObject != null && Manager != null && NetworkObject.OwnerClientId == Manager.LocalClientId;

        public bool IsSpawned => NetworkObject != null && NetworkObject.IsSpawned;

        public NetworkObject NetworkObject => GetComponentInParent<NetworkObject>();

        public virtual void OnNetworkSpawn() { }

        public virtual void OnNetworkDespawn() { }

        public virtual void OnDestroy() { }

        protected virtual void __initializeVariables() { }

        protected virtual void __initializeRpcs() { }

        protected internal virtual string __getTypeName() => nameof(NetworkBehaviour);
    }

    public struct NetworkObjectReference
    {
        readonly NetworkObject networkObject;

        /// <summary>
        /// Any object, even null or not spawned, is accepted, and TryGet then fails. Netcode's
        /// constructor throws for a null or unspawned object.
        /// </summary>
        public NetworkObjectReference(NetworkObject networkObject) => this.networkObject = networkObject;

        public static implicit operator NetworkObjectReference(NetworkObject networkObject) => new(networkObject);

        /// <summary>Succeeds only for a spawned object that still lives.</summary>
        public bool TryGet(out NetworkObject networkObject, NetworkManager networkManager = null)
        {
            networkObject = this.networkObject != null && this.networkObject.IsSpawned ? this.networkObject : null;
            return networkObject != null;
        }
    }

    public enum NetworkVariableReadPermission { Everyone, Owner }

    public enum NetworkVariableWritePermission { Server, Owner }

    public class NetworkVariable<T> : IDisposable
    {
        public T Value { get; set; }

        /// <summary>
        /// Both permissions are ignored: any code may set Value, and setting it sends nothing and
        /// raises no change event.
        /// </summary>
        public NetworkVariable(T value = default, NetworkVariableReadPermission readPerm = NetworkVariableReadPermission.Everyone, NetworkVariableWritePermission writePerm = NetworkVariableWritePermission.Server)
            => Value = value;

        public void Dispose() { }
    }
}
