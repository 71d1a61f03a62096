/*
 * Defines the peer-to-peer message and its compact byte layout. The first byte is always one of
 * the PeerMessageType values and decides which fields follow: player state for Data, a named
 * position for Object, a subtype plus text for Action, and a subtype plus one byte for Level.
 * Serialize writes only the fields of that type, and Deserialize reads them back, setting isValid
 * when the type byte and the length fit the layout. ActionMessageType and LevelMessageType list
 * the subtypes carried inside Action and Level messages.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using UnityEngine;

[System.Serializable]
public class PeerMessage
{
    public byte messageType;

    public Vector3 peerPosition;

    public Vector2 peerSpeed;

    public float peerScaleX;

    public bool isPeerGrounded;

    public ActionMessage actionMessage;
    public LevelMessage levelMessage;
    public MovingObjectMessage objectMessage;

    public float Time;

    /// <summary>
    /// Only Deserialize sets this; it stays false when the type byte is unknown or the length does
    /// not fit that type's layout.
    /// </summary>
    public bool isValid;

    /// <summary>
    /// Every sub-message starts non-null with empty values, so Serialize can read the fields of any
    /// type.
    /// </summary>
    public PeerMessage(byte MessageType)
    {
        this.messageType = MessageType;

        this.peerPosition = new Vector3();

        this.peerSpeed = new Vector2();

        this.actionMessage = new ActionMessage(0, string.Empty);

        this.levelMessage = new LevelMessage(0, 0);

        this.objectMessage = new MovingObjectMessage(string.Empty, Vector3.zero);

        Time = 0;
    }

    public byte[] Serialize()
    {
        // dataLength only sets the list's starting capacity; the bytes added below decide the real
        // length.
        int dataLength = 21;

        byte[] nameData = new byte[0];

        byte[] dataBytes = new byte[0];

        if (this.messageType == PeerMessageType.Object)
        {
            dataLength = 14;

            nameData = Encoding.UTF8.GetBytes(this.objectMessage.Name);

            dataLength += nameData.Length;
        }

        if (this.messageType == PeerMessageType.Action || this.messageType == PeerMessageType.Level)
        {
            dataLength = 3;
        }

        if (this.messageType == PeerMessageType.Action)
        {
            dataBytes = Encoding.UTF8.GetBytes(this.actionMessage.message);

            dataLength += dataBytes.Length;
        }

        List<byte> bytes = new List<byte>(dataLength);

        bytes.Add(this.messageType);

        // Data layout, 26 bytes: type, position x at 1, y at 5, speed x at 9, y at 13, scale x at
        // 17, grounded as one byte at 21, Time at 22. The z of the position is not sent.
        if (this.messageType == PeerMessageType.Data)
        {
            bytes.AddRange(BitConverter.GetBytes(this.peerPosition.x));

            bytes.AddRange(BitConverter.GetBytes(this.peerPosition.y));

            bytes.AddRange(BitConverter.GetBytes(this.peerSpeed.x));

            bytes.AddRange(BitConverter.GetBytes(this.peerSpeed.y));

            bytes.AddRange(BitConverter.GetBytes(this.peerScaleX));

            bytes.AddRange(BitConverter.GetBytes(this.isPeerGrounded));

            bytes.AddRange(BitConverter.GetBytes(this.Time));
        }

        if (this.messageType == PeerMessageType.Object)
        {
            // Object layout: type, name length in one byte, x at 2, y at 6, and the UTF-8 name
            // from 10, so a 4-byte name gives 14 bytes.
            bytes.Add((byte)nameData.Length);

            bytes.AddRange(BitConverter.GetBytes(this.objectMessage.Position.x));

            bytes.AddRange(BitConverter.GetBytes(this.objectMessage.Position.y));

            bytes.AddRange(nameData);
        }

        if (this.messageType == PeerMessageType.Action)
        {
            // Action layout: type, text length, subtype, then the UTF-8 text from offset 3.
            bytes.Add((byte)dataBytes.Length);

            bytes.Add(this.actionMessage.messagetype);

            bytes.AddRange(dataBytes);

        }

        // Level layout is exactly three bytes: type, subtype, value.
        if (this.messageType == PeerMessageType.Level)
        {
            bytes.Add(this.levelMessage.messagetype);

            bytes.Add(this.levelMessage.message);
        }

        return bytes.ToArray();
    }

    public static PeerMessage Deserialize(byte[] source)
    {
        // An unknown type byte leaves the constructor's defaults and isValid false.
        PeerMessage message = new PeerMessage(source[0]);

        if (message.messageType == PeerMessageType.Data && source.Length == 26)
        {
            message.isValid = true;

            // Only x and y travel, so z is rebuilt as 0.
            message.peerPosition = new Vector3(BitConverter.ToSingle(source, 1), BitConverter.ToSingle(source, 5));

            message.peerSpeed = new Vector2(BitConverter.ToSingle(source, 9), BitConverter.ToSingle(source, 13));

            message.peerScaleX = BitConverter.ToSingle(source, 17);

            message.isPeerGrounded = BitConverter.ToBoolean(source, 21);

            message.Time = BitConverter.ToSingle(source, 22);
        }
        if (message.messageType == PeerMessageType.Object && source.Length >= 10)
        {
            message.isValid = true;

            // source[1] gives the name length; the name is read from offset 10, after the two
            // floats.
            byte[] stringData = new byte[source[1]];

            Array.Copy(source, 10, stringData, 0, source[1]);

            message.objectMessage = new MovingObjectMessage(Encoding.UTF8.GetString(stringData), new Vector3(BitConverter.ToSingle(source, 2), BitConverter.ToSingle(source, 6)));
        }
        if (message.messageType == PeerMessageType.Action && source.Length >= 3)
        {
            message.isValid = true;

            byte[] dataBytes = new byte[source[1]];

            Array.Copy(source, 3, dataBytes, 0, source[1]);

            message.actionMessage = new ActionMessage(source[2], Encoding.UTF8.GetString(dataBytes));
        }
        if (message.messageType == PeerMessageType.Level && source.Length == 3)
        {
            message.isValid = true;

            message.levelMessage = new LevelMessage(source[1], source[2]);
        }

        return message;
    }
}

[Serializable]
public class MovingObjectMessage
{
    public string Name;

    public Vector3 Position;

    public MovingObjectMessage(string name, Vector3 position)
    {
        this.Name = name;

        this.Position = position;
    }
}

[Serializable]
public class ActionMessage
{
    public byte messagetype;

    public string message = string.Empty;

    public ActionMessage(byte messagetype, string message)
    {
        this.messagetype = messagetype;

        this.message = message;
    }
}

[Serializable]
public class LevelMessage
{
    public byte messagetype;

    public byte message;

    public LevelMessage(byte messagetype, byte message)
    {
        this.messagetype = messagetype;

        this.message = message;
    }
}

/// <summary>
/// Values of the first byte of every serialized message.
/// </summary>
public class PeerMessageType
{
    public const byte Data = 1;
    public const byte Object = 2;
    public const byte Action = 3;
    public const byte Level = 4;
}

/// <summary>
/// Subtypes written in the third byte of an Action message.
/// </summary>
public class ActionMessageType
{
    public const byte ActivateObjectsWithColor = 1;
    public const byte DeactivateObjectsWithColor = 2;
    public const byte GateOpened = 3;
    public const byte GateClosed = 4;
    public const byte CollectedDiamond = 5;
}

/// <summary>
/// Subtypes written in the second byte of a Level message.
/// </summary>
public class LevelMessageType
{
    public const byte PlayerChange = 1;
    public const byte Determine = 2;
    public const byte Ready = 3;
    public const byte PlayerDead = 4;
    public const byte LevelFinished = 5;
    public const byte Result = 6;
    public const byte Disconnected = 7;
}
