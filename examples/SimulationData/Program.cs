// Wraps a message in the simulation data view model, prints its property-grid rows, then runs the
// Load and Save commands; their dialogs read the file names from standard input.
using System.ComponentModel;
using DaldeDor.UI.Views.SimulationData;

var viewModel = new SimulationDataViewModel();
viewModel.UpdateSource(new Message());
PrintRows(viewModel.Source, "");

await viewModel.DoLoadSimulationDataCommand.ExecuteAsync(null);
PrintRows(viewModel.Source, "");

await viewModel.DoSaveSimulationDataCommand.ExecuteAsync(null);

static void PrintRows(ICustomTypeDescriptor item, string prefix)
{
    foreach (PropertyDescriptor row in item.GetProperties())
    {
        var value = row.GetValue(item.GetPropertyOwner(row));
        if (value is ICustomTypeDescriptor nested)
            PrintRows(nested, $"{prefix}{row.Name}.");
        else
            Console.WriteLine($"{prefix}{row.Name} = {(value is char[] chars ? new string(chars) : row.Converter.ConvertToString(value))}");
    }
}

public enum MessageKind
{
    [Description("Position report")]
    Position,
    Status
}

public class Header
{
    public int SendSW { get; set; } = 1;
    public uint PacketSize { get; set; } = 48;
}

public class Message
{
    public Header Header { get; set; } = new();
    public MessageKind Kind { get; set; }
    public char[] Name { get; set; } = "UNIT-01".ToCharArray();
    public double[] Position { get; set; } = [0, 0, 0];
}
