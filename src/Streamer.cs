/*
 * Synchronizes one player through a network stream in both directions. The server writes the
 * player's packed position and speed, and clients read them into the Player. Clients write their
 * packed input, and the server reads it into an InputNetwork. Position and speed use the same
 * packing as MultiStreamer, so the two encodings must stay in step.
 */
using UnityEngine;

public class Streamer
    : MonoBehaviour
{
    private Player player = null;
    private InputAbstraction input = null;
    private bool isServer = false;
    private static float MIN_SPEED = -16;
    private static float MAX_SPEED = 15;

    public void Awake()
    {
        DontDestroyOnLoad(this);
    }

    /// <summary>
    /// This overload leaves input null. Use it only where this side never writes input, because a
    /// client write calls SerializeInput, which reads input.
    /// </summary>
    public void Initialize(Player player, bool isServer)
    {
        name = "PlayerStreamer" + player.playerID;
        this.player = player;
        input = null;
        this.isServer = isServer;
        name = "Streamer " + player.playerID + " (" + (player.local ? "local" : "away") + ")";
    }

    /// <summary>
    /// On the server, input must be an InputNetwork, because UnserializeInput casts it with as and
    /// calls into it.
    /// </summary>
    public void Initialize(Player player, InputAbstraction input, bool isServer)
    {
        name = "PlayerInputStreamer" + player.playerID;
        this.player = player;
        this.input = input;
        this.isServer = isServer;
        name = "Streamer player " + player.playerID + " (" + (player.local ? "local" : "away") + ")";
        
    }

    /// <summary>
    /// Uses the same 16+16-bit packing as MultiStreamer: x over cellX and y over cellY + 4, each
    /// clamped to 0..65535.
    /// </summary>
    private int encodePosition(Vector3 position, CellWorld world)
    {
        int encodedPosition = (int)(position.x / world.cellX * 65536);
        encodedPosition = Mathf.Max(0, Mathf.Min(65535, encodedPosition));
        int encodedY = (int)(position.y / (world.cellY + 4) * 65536);
        encodedY = Mathf.Max(0, Mathf.Min(65535, encodedY));
        encodedPosition = encodedPosition << 16 | encodedY;

        return encodedPosition;
    }

    private Vector3 decodePosition(int encodedPosition, CellWorld world)
    {
        return new Vector3(((encodedPosition & 0xFFFF0000) >> 16) / (float)65536 * world.cellX,
                           ((encodedPosition & 0x0000FFFF)) / (float)65536 * (world.cellY + 4),
                           0);
    }

    /// <summary>
    /// Packs one byte per axis over -16..15, about 0.12 per step; for example, a speed of 0 packs
    /// to 132.
    /// </summary>
    private short encodeSpeed(Vector2 speed)
    {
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


    public void SerializeRabbit(BitStream stream)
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

    public void UnserializeRabbit(BitStream stream, NetworkMessageInfo info)
    {
        int encodedPosition = 0;
        short encodedSpeed = 0;

        stream.Serialize(ref encodedPosition);
        stream.Serialize(ref encodedSpeed);

        if(player != null)
        {
            player.ReceiveDataFromServer(decodePosition(encodedPosition, player.world),
                                        decodeSpeed(encodedSpeed),
                                        (float)info.timestamp);
        }
    }


    /// <summary>
    /// Bit 0 holds jump, bit 1 is set when lateral control is zero or positive, and the bits from 2
    /// up hold its magnitude in hundredths. Example: no jump at -0.5 gives 50 &lt;&lt; 2 = 200;
    /// full right with jump gives 1 | 2 | 400 = 403.
    /// </summary>
    public void SerializeInput(BitStream stream)
    {
        float lateralControl = input.GetLateralControl();

        short inputs = (short)(
            (input.GetJump() ? 1 : 0) |
            ((lateralControl >= 0) ? (1 << 1) : 0) |
            ((int)(Mathf.Abs(lateralControl) * 100) << 2)
        );

        stream.Serialize(ref inputs);
    }

    public void UnserializeInput(BitStream stream, NetworkMessageInfo info)
    {
        short inputs = 0;
        stream.Serialize(ref inputs);

        bool jump = (inputs & (1 << 0)) == (1 << 0);
        // Reverses SerializeInput: 200 decodes to 50 / 100 with bit 1 clear, which gives -0.5. Any
        // part below 0.01 was already lost to the int cast when packing.
        float lateralControl = (inputs >> 2) / 100f * ((inputs & (1 << 1)) == (1 << 1) ? 1 : -1);

        (input as InputNetwork).ReceiveDataFromClient(jump, lateralControl, (float)info.timestamp);
    }

    public void OnSerializeNetworkView(BitStream stream, NetworkMessageInfo info)
    {
        // Server writes rabbit state and reads input; client writes input and reads rabbit state,
        // so both ends must agree on isServer.
        if(stream.isWriting)
        {
            if(isServer)
            {
                SerializeRabbit(stream);
            }
            else
            {
                SerializeInput(stream);
            }
        }
        else
        {
            if(isServer)
            {
                UnserializeInput(stream, info);
            }
            else
            {
                UnserializeRabbit(stream, info);
            }
        }
    }

}
