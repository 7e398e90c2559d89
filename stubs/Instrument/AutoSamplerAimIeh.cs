// Stand-in for the AIM 3000-series and IEH auto-samplers: answers the text commands the program
// sends (move_z, move_xy, move_sample, set_mat, set_rack, conf_read, position_read, reset) and
// keeps the needle's position, the mat and the racks it was told about.
using System.Globalization;
using System.Text;

namespace Instrument;

public enum SamplerModel { AIM3200, AIM3300, AIM3600, IEH01 }

/// <summary>
/// A command is name(arguments) ended by CR LF (AIM) or CR (IEH). The answer is OK, OK(payload)
/// or ERR(n), ended the same way; the answer to reset() ends with CR alone.
/// </summary>
public sealed class AutoSamplerAimIeh
{
    private const double MaxX = 700, MaxY = 450;
    private static readonly CultureInfo Inv = CultureInfo.InvariantCulture;
    private readonly object _gate = new();
    private readonly Dictionary<int, int> _rackWays = new();
    private double _x, _y, _z;

    public SamplerModel Model { get; }
    public string SystemId { get; }
    public int MatType { get; private set; }
    public (double X, double Y, double Z) Needle { get { lock (_gate) return (_x, _y, _z); } }

    private bool IsIeh => Model == SamplerModel.IEH01;
    private int MaxRackIndex => 1 + Model switch { SamplerModel.AIM3200 => 2, SamplerModel.AIM3600 => 7, _ => 3 };
    private int MaxStandardWays => Model is SamplerModel.AIM3300 or SamplerModel.AIM3600 ? 22 : 10;
    private double MaxZ => IsIeh ? 150 : 155;
    /// <summary>The wash station (rack 0, sample 0).</summary>
    private (double X, double Y) Wash => IsIeh ? (337, 200) : (12.0, 10.56);

    public AutoSamplerAimIeh(SamplerModel model, int serial = 1)
    {
        Model = model;
        SystemId = $"{model}-{serial:D4}";
    }

    /// <summary>Answers one command line (without its CR).</summary>
    public byte[] Answer(byte[] line)
    {
        string text = Encoding.ASCII.GetString(line).Trim();
        int open = text.IndexOf('('), close = text.LastIndexOf(')');
        string name = open > 0 ? text[..open] : text;
        string[] a = open > 0 && close > open
            ? text[(open + 1)..close].Split(',', StringSplitOptions.TrimEntries | StringSplitOptions.RemoveEmptyEntries)
            : [];
        string reply;
        lock (_gate)
        {
            reply = (open > 0 && close > open) ? name switch
            {
                "move_z" => MoveZ(a),
                "move_xy" => MoveXY(a),
                "move_sample" => MoveSample(a),
                "set_mat" => SetMat(a),
                "set_rack" => SetRack(a),
                "conf_read" when a is ["model"] => $"OK({Model})",
                "conf_read" when a is ["sys_id"] => $"OK({SystemId})",
                "position_read" => string.Create(Inv, $"OK({_x:0.0},{_y:0.0},{_z:0.0})"),
                "reset" => Reset(),
                _ => "ERR(106)"
            } : "ERR(106)";
        }
        return Encoding.ASCII.GetBytes(reply + (name == "reset" ? "\r" : IsIeh ? "\r" : "\r\n"));
    }

    private static bool Numbers(string[] a, int count, out double[] values)
    {
        values = new double[a.Length];
        if (a.Length != count)
            return false;
        for (int i = 0; i < a.Length; i++)
            if (!double.TryParse(a[i], NumberStyles.Float, Inv, out values[i]))
                return false;
        return true;
    }

    private string MoveZ(string[] a)
    {
        if (!Numbers(a, 1, out var v)) return "ERR(106)";
        if (v[0] < 0 || v[0] > MaxZ) return "ERR(21)";
        _z = v[0];
        return "OK";
    }

    private string MoveXY(string[] a)
    {
        if (!Numbers(a, 2, out var v)) return "ERR(106)";
        if (v[0] < 0 || v[0] > MaxX || v[1] < 0 || v[1] > MaxY) return "ERR(21)";
        (_x, _y) = (v[0], v[1]);
        return "OK";
    }

    /// <summary>Rack 0 sample 0 is the wash station; other vials sit on an 8-row grid per rack.</summary>
    private string MoveSample(string[] a)
    {
        if (!Numbers(a, 2, out var v)) return "ERR(106)";
        int rack = (int)v[0], sample = (int)v[1];
        if (rack < 0 || rack > MaxRackIndex) return "ERR(100)";
        if (rack == 0 && sample == 0)
        {
            (_x, _y) = Wash;
            return "OK";
        }
        if (sample < 1 || sample > _rackWays.GetValueOrDefault(rack, 24)) return "ERR(101)";
        _x = 30 + rack * 110 + (sample - 1) / 8 * 32.6;
        _y = 20 + (sample - 1) % 8 * 28.93;
        return "OK";
    }

    private string SetMat(string[] a)
    {
        if (!Numbers(a, 1, out var v)) return "ERR(106)";
        if (v[0] is < 0 or > 3) return "ERR(102)";
        MatType = (int)v[0];
        return "OK";
    }

    private string SetRack(string[] a)
    {
        if (!Numbers(a, 2, out var v)) return "ERR(106)";
        int rack = (int)v[0], ways = (int)v[1];
        if (rack < 0 || rack > MaxRackIndex) return "ERR(100)";
        if (ways < 1 || ways > (rack == 0 ? MaxStandardWays : 24)) return "ERR(103)";
        _rackWays[rack] = ways;
        return "OK";
    }

    private string Reset()
    {
        (_x, _y, _z) = (0, 0, 0);
        return "OK";
    }
}
