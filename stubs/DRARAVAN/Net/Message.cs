// Stand-in for the absent DRARAVAN engine's network Message: typed packets sent through a session, each message class with its own id.
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using Microsoft.Xna.Framework.Net;

namespace DRARAVAN.Net
{
    /// <summary>
    /// A network message. Every concrete subclass in the loaded assemblies gets an id, its place in the list
    /// of those classes sorted by full name, so every copy of the game numbers them alike. A packet holds
    /// the id (ushort) and then what SendData writes.
    /// </summary>
    public abstract class Message
    {
        private static readonly object _typesLock = new object();
        private static Type[] _types;
        private static Dictionary<Type, ushort> _ids;

        /// <summary>Gets the gamer who sent the message (set on received messages).</summary>
        public NetworkGamer Sender { get; private set; }

        /// <summary>
        /// Gets whether the sender handles its own message too. Sent messages reach every gamer of the
        /// session, the sender included; when this is false the sender's copy is dropped.
        /// </summary>
        public virtual bool Echo
        {
            get { return true; }
        }

        /// <summary>Gets how the message travels (reliable, in order…).</summary>
        protected abstract SendDataOptions SendDataOptions { get; }

        protected abstract void SendData(BinaryWriter writer);

        protected abstract void RecieveData(BinaryReader reader);

        /// <summary>Gives an instance of T to fill in and send (message constructors are private).</summary>
        public static T GetSendInstance<T>() where T : Message
        {
            return (T)Activator.CreateInstance(typeof(T), true);
        }

        /// <summary>Sends the message to every gamer in the session.</summary>
        protected void DoSend(LocalNetworkGamer from)
        {
            from.SendData(WritePacket(), SendDataOptions);
        }

        /// <summary>Sends the message to one gamer.</summary>
        protected void DoSend(LocalNetworkGamer from, NetworkGamer to)
        {
            from.SendData(WritePacket(), SendDataOptions, to);
        }

        /// <summary>Reads one message from a received packet: its id, then its data.</summary>
        public static Message ReadMessage(PacketReader reader, NetworkGamer sender)
        {
            ushort id = reader.ReadUInt16();
            Type[] types = MessageTypes();
            if (id >= types.Length)
            {
                throw new InvalidDataException("Unknown message id " + id + ".");
            }
            Message message = (Message)Activator.CreateInstance(types[id], true);
            message.Sender = sender;
            message.RecieveData(reader);
            return message;
        }

        private PacketWriter WritePacket()
        {
            MessageTypes();
            ushort id;
            if (!_ids.TryGetValue(GetType(), out id))
            {
                throw new InvalidOperationException(GetType().FullName + " was not loaded when message ids were given out.");
            }
            PacketWriter writer = new PacketWriter();
            writer.Write(id);
            SendData(writer);
            return writer;
        }

        private static Type[] MessageTypes()
        {
            lock (_typesLock)
            {
                if (_types == null)
                {
                    List<Type> found = new List<Type>();
                    Assembly engine = typeof(Message).Assembly;
                    string engineName = engine.GetName().Name;
                    foreach (Assembly assembly in AppDomain.CurrentDomain.GetAssemblies())
                    {
                        if (assembly != engine && !References(assembly, engineName))
                        {
                            continue;
                        }
                        Type[] types;
                        try
                        {
                            types = assembly.GetTypes();
                        }
                        catch (ReflectionTypeLoadException e)
                        {
                            types = e.Types;
                        }
                        foreach (Type type in types)
                        {
                            if (type != null && !type.IsAbstract && !type.ContainsGenericParameters && type.IsSubclassOf(typeof(Message)))
                            {
                                found.Add(type);
                            }
                        }
                    }
                    found.Sort(delegate(Type a, Type b) { return string.CompareOrdinal(a.FullName, b.FullName); });
                    Dictionary<Type, ushort> ids = new Dictionary<Type, ushort>();
                    for (int i = 0; i < found.Count; i++)
                    {
                        ids[found[i]] = (ushort)i;
                    }
                    _ids = ids;
                    _types = found.ToArray();
                }
                return _types;
            }
        }

        private static bool References(Assembly assembly, string name)
        {
            foreach (AssemblyName reference in assembly.GetReferencedAssemblies())
            {
                if (reference.Name == name)
                {
                    return true;
                }
            }
            return false;
        }
    }
}
