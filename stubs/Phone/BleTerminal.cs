// Stands in for the company's virtual-card Bluetooth terminal: a "BLESpec" reader in the phone's Bluetooth range that
// gives a seed, reads the card (or an incidence, then the card) the app encrypts with it, and answers success or failure.
using System.Security.Cryptography;
using System.Text;
using Plugin.BLE;

namespace TextPhone;

public sealed class BleTerminal
{
    static readonly Guid Service = new("1e74eb3a-50ee-4ec8-a85f-e535af269649"), Characteristic = new("7dac50cd-7e77-4aa9-9229-f37e3f7e77e7");
    static BleTerminal held;
    readonly BlePeripheral peripheral;
    readonly HashSet<string> cards;
    readonly Action<string> heard;
    byte[] seed;
    string incidence;

    BleTerminal(int rssi, string[] cards, Action<string> heard)
    {
        peripheral = new("BLESpec-T1", rssi, Service, Characteristic, Answer);
        (this.cards, this.heard) = ([.. cards], heard);
        BleRadio.InRange.Add(peripheral);
    }

    /// <summary>The phone's "terminal" command. "RSSI [CARD...]": the phone is held at a terminal whose signal is RSSI dBm and
    /// that reads those cards (any card when none are given), until the terminal has answered a card; "off": taken away.
    /// heard gets what the terminal did.</summary>
    public static void Hold(string args, Action<string> heard)
    {
        var words = args.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        if (words is not ["off"] && (words.Length == 0 || !int.TryParse(words[0], out _))) throw new ArgumentException("terminal RSSI [CARD...] | terminal off");
        if (held != null) BleRadio.InRange.Remove(held.peripheral);
        held = words is ["off"] ? null : new BleTerminal(int.Parse(words[0]), words[1..], heard);
    }

    /// <summary>Frames are [command, data..., XOR of the bytes before]. 01: seed request; 04: incidence; 03: card.</summary>
    byte[] Answer(byte[] frame)
    {
        lock (this)
        {
            string why = frame.Length < 2 || Xor(frame, frame.Length - 1) != frame[^1] ? "bad checksum" : null;
            if (why == null && frame[0] == 0x01 && frame.Length == 2)
            {
                seed = RandomNumberGenerator.GetBytes(16);
                incidence = null;
                return Frame([0x01, 0x00, .. seed]);
            }
            string text = why == null ? Open(frame, out why) : null;
            if (why == null && frame[0] == 0x04)
            {
                if (text.Length == 16 && text.All(char.IsAsciiDigit)) { incidence = text.TrimStart('0').PadLeft(1, '0'); return Frame([0x04, 0x00]); }
                why = "incidence not 16 digits";
            }
            else if (why == null && frame[0] == 0x03)
            {
                why = text.Length == 0 || !text.All(char.IsAsciiLetterOrDigit) ? "card unreadable" : cards.Count > 0 && !cards.Contains(text) ? $"card {text} not enrolled" : null;
                if (why == null)
                {
                    Done($"read card {text}" + (incidence == null ? "" : $" with incidence {incidence}"));
                    return Frame([0x03, 0x00]);
                }
            }
            Done("refused: " + (why ?? $"unknown command {frame[0]:X2}"));
            return Frame([frame.Length > 0 ? frame[0] : (byte)0, 0x01]);
        }
    }

    void Done(string what)
    {
        seed = null;
        BleRadio.InRange.Remove(peripheral);
        if (held == this) held = null;
        heard?.Invoke(what);
    }

    /// <summary>Decrypts a 19-byte card or incidence frame: byte 1 is the key index, bytes 2..17 one AES block under
    /// HMAC-SHA256(seed twice, index); the text ends at its zero padding.</summary>
    string Open(byte[] frame, out string why)
    {
        why = frame.Length != 19 ? "not 19 bytes" : seed == null ? "no seed asked" : frame[1] > 14 ? "key index over 14" : null;
        if (why != null) return null;
        using var aes = Aes.Create();
        aes.Key = HMACSHA256.HashData([.. seed, .. seed], [frame[1]]);
        var plain = aes.DecryptEcb(frame.AsSpan(2, 16), PaddingMode.None);
        return Encoding.ASCII.GetString(plain).TrimEnd('\0');
    }

    static byte[] Frame(byte[] body) => [.. body, Xor(body, body.Length)];

    static byte Xor(byte[] data, int length)
    {
        byte x = 0;
        for (int i = 0; i < length; i++) x ^= data[i];
        return x;
    }
}
