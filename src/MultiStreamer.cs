/*
 * Synchronizes the positions and speeds of a fixed list of players through one network stream. On
 * the server, OnSerializeNetworkView writes a packed position int and a packed speed short for
 * each slot. On clients it reads the same pairs back in slot order and passes them to each Player.
 * Both ends must hold the same number of slots in the same order.
 */
using UnityEngine;

public class MultiStreamer
    : MonoBehaviour
{
    private Player[] players = null;
    private bool isServer = false;
    private static float MIN_SPEED = -16;
    private static float MAX_SPEED = 15;
    public float lastValidPacketTime = 0;
    public int size = -1;

    public void Awake()
    {
        // The streamer survives scene loads, and lastValidPacketTime starts at creation time
        // rather than zero, before any packet arrives.
        DontDestroyOnLoad(this);
        lastValidPacketTime = Time.time;
    }

    public void Initialize(Player[] players, bool isServer)
    {
        name = "MultiStreamer" + players.Length;
        this.players = players;
        size = players.Length;
        this.isServer = isServer;
    }

    /// <summary>
    /// Builds the slot array from player IDs in the given order, so the order of playerIds decides
    /// the slot order on the wire.
    /// </summary>
    public void Initialize(int [] playerIds, bool isServer, ActualGame game)
    {
        name = "MultiStreamer" + playerIds.Length;

        players = new Player[playerIds.Length];
        for(int i = 0 ; i < playerIds.Length ; i++)
        {
            players[i] = game.GetPlayer(playerIds[i]);
        }

        size = players.Length;
        this.isServer = isServer;
    }

    /// <summary>
    /// Packs x into the high 16 bits as a fraction of world.cellX and y into the low 16 bits as a
    /// fraction of cellY + 4, each clamped to 0..65535. Example: with cellX 20, x 5 gives 16384;
    /// with cellY 10, y 7 gives 7/14*65536 = 32768. An x at or past cellX clamps to 65535 and
    /// decodes to just under cellX.
    /// </summary>
    private int encodePosition(Vector3 position, CellWorld world)
    {
        int encodedPosition = (int)((position.x / world.cellX) * 65536);
        encodedPosition = Mathf.Max(0, Mathf.Min(65535, encodedPosition));
        int encodedY = (int)((position.y / (world.cellY + 4)) * 65536);
        encodedY = Mathf.Max(0, Mathf.Min(65535, encodedY));
        encodedPosition = encodedPosition << 16 | encodedY;

        return encodedPosition;
    }

    private Vector3 decodePosition(int encodedPosition, CellWorld world)
    {
        // Reverses encodePosition. The int & uint mask widens to long, so a high half of 32768 or
        // more still decodes as a positive value. Each step is cellX/65536.
        return new Vector3(((encodedPosition & 0xFFFF0000) >> 16) / (float)65536 * world.cellX,
                           ((encodedPosition & 0x0000FFFF)) / (float)65536 * (world.cellY + 4),
                           0);
    }

    public int GetPlayerId(int index)
    {
        // An index at or past the slot count returns -1 instead of throwing.
        if(index < players.Length)
        {
            return players[index].playerID;
        }
        else
        {
            return -1;
        }
    }

    private short encodeSpeed(Vector2 speed)
    {
        // Each axis maps -16..15 onto one byte, with x in the high byte and y in the low byte.
        // Example: 0 gives (0+16)*256/31 = 132, which decodes to about -0.016; 15 gives 256,
        // clamped to 255, which decodes to about 14.88. Each step is about 0.12.
        if(speed.x < MIN_SPEED || speed.x > MAX_SPEED ||
           speed.y < MIN_SPEED || speed.y > MAX_SPEED)
        {
            FlurryAgent.LogError("Speed out of bounds : " + speed);
            if(speed.x < MIN_SPEED) speed.x = MIN_SPEED;
            if(speed.x >= MAX_SPEED) speed.x = MAX_SPEED;
            if(speed.y < MIN_SPEED) speed.y = MIN_SPEED;
            if(speed.y >= MAX_SPEED) speed.y = MAX_SPEED;
        }

        int encodedSpeed = (int)((speed.x - MIN_SPEED) * 256 / (MAX_SPEED - MIN_SPEED));
        encodedSpeed = Mathf.Max(0, Mathf.Min(255, encodedSpeed));
        int downSpeed = (int)((speed.y - MIN_SPEED) * 256 / (MAX_SPEED - MIN_SPEED));
        downSpeed = Mathf.Max(0, Mathf.Min(255, downSpeed));
        encodedSpeed = encodedSpeed << 8 | downSpeed;

        return (short)encodedSpeed;
    }

    private Vector3 decodeSpeed(short encodedSpeed)
    {
        return new Vector3(((encodedSpeed & 0xFF00) >> 8) / (float)256 * (MAX_SPEED - MIN_SPEED) + MIN_SPEED,
                           ((encodedSpeed & 0x00FF)) / (float)256 * (MAX_SPEED - MIN_SPEED) + MIN_SPEED,
                           0);

    }


    public void SerializeRabbits(BitStream stream)
    {
        int id = 0;
        foreach(Player player in players)
        {
            if(player != null)
            {
                Vector3 position = player.GetPos();

                Vector2 speed;
                if(player.rabbit)
                {
                    speed = player.rabbit.speed;
                }
                else
                {
                    speed = new Vector2(0, 0);
                }
                int encodedPosition = encodePosition(position, player.world);
                short encodedSpeed = encodeSpeed(speed);


                stream.Serialize(ref encodedPosition);
                stream.Serialize(ref encodedSpeed);
            }
            else
            {
                FlurryAgent.LogError("Player " + id + " is null");
                // The client reads a pair for every slot, so an empty slot still sends one.
                int emptyPosition = 0;
                short emptySpeed = 0;
                stream.Serialize(ref emptyPosition);
                stream.Serialize(ref emptySpeed);
            }
            id++;
        }
    }

    public void UnserializeRabbits(BitStream stream, NetworkMessageInfo info)
    {
        if(players == null)
        {
            return;

        }

        bool isPacketTooOld = false;
        // Compares the network clock with the sender's timestamp. A packet older than
        // Parameters.TOO_OLD_PACKAGE is still read in full to keep the stream aligned, but its
        // values are dropped and lastValidPacketTime does not advance.
        if(Network.time - info.timestamp > Parameters.TOO_OLD_PACKAGE)
        {
            isPacketTooOld = true;
        }
        else
        {
            lastValidPacketTime = Time.time;
        }

        foreach(Player player in players)
        {
            int encodedPosition = 0;
            short encodedSpeed = 0;

            stream.Serialize(ref encodedPosition);
            stream.Serialize(ref encodedSpeed);

            if(player != null && !isPacketTooOld)
            {
                player.ReceiveDataFromServer(decodePosition(encodedPosition, player.world),
                                            decodeSpeed(encodedSpeed),
                                            (float)info.timestamp);
            }
        }

    }

    public void OnSerializeNetworkView(BitStream stream, NetworkMessageInfo info)
    {
        // Only the server writes and only clients read, so a client's write pass puts nothing in
        // the stream.
        if(stream.isWriting)
        {
            if (isServer)
            {
                SerializeRabbits(stream);
            }
        }
        else
        {
            if(!isServer)
            {
                UnserializeRabbits(stream, info);
            }
        }
    }

}
