/*
 * Drives SimulationDataViewModel through its public members: UpdateSource wraps an object so that
 * its members become the rows a property grid shows, the rows are read and written, and the Load
 * and Save commands run with a file name fed into standard input for the file dialog. Files go to
 * the temporary folder under unique names and are deleted at the end of the tests that made them.
 * The fixture types here also serve LibraryTests.cs in the same namespace.
 */
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using CommunityToolkit.Mvvm.Input;
using DaldeDor.UI.Converters;
using DaldeDor.UI.Descriptors.Dynamic;
using DaldeDor.UI.Descriptors.Dynamic.Collection;
using DaldeDor.UI.Views.SimulationData;
using DevExpress.Mvvm.DataAnnotations;
using DevExpress.Xpf.PropertyGrid;

namespace DaldeDor.UI.Tests;

/// <summary>
/// Auto carries a Description and Manual none, so both display forms of the enum converter are
/// covered.
/// </summary>
public enum Mode
{
    [Description("Automatic mode")]
    Auto,
    Manual
}

/// <summary>
/// The defaults 5 and 16 are what the tests compare against after a fresh instance or a reload; in
/// binary the two members take 4 and 2 bytes.
/// </summary>
public class Header
{
    public int SendSW { get; set; } = 5;
    public ushort Size { get; set; } = 16;
}

/// <summary>
/// One member of each kind a row can be: a byte, a nested object, an enum, a char array and a 2 by
/// 3 array.
/// </summary>
public class Sample
{
    public byte Flags { get; set; } = 1;
    public Header Header { get; set; } = new();
    public Mode Mode { get; set; } = Mode.Manual;
    public char[] Name { get; set; } = "AB".ToCharArray();
    public int[,] Grid { get; set; } = { { 1, 2, 3 }, { 4, 5, 6 } };
}

/// <summary>Without a multi-dimensional array, which System.Text.Json does not write.</summary>
public class JsonSample
{
    public Header Header { get; set; } = new();
    public Mode Mode { get; set; }
    public char[] Name { get; set; } = "AB".ToCharArray();
    public double[] Values { get; set; } = [0, 0];
}

/// <summary>
/// A record, equal by value, to check that wrappers and added properties go by the object itself
/// and not by equality.
/// </summary>
public record Pair
{
    public int Left { get; set; }
}

/// <summary>
/// A string has no fixed binary form, so a binary save of this object must fail.
/// </summary>
public class TextSample
{
    public string Text { get; set; } = "no fixed size";
}

/// <summary>The file dialogs read standard input, so these tests run one at a time.</summary>
public class SimulationDataTests
{
    private static SimulationDataViewModel ViewModelOver(object source)
    {
        var viewModel = new SimulationDataViewModel();
        viewModel.UpdateSource(source);
        return viewModel;
    }

    /// <summary>
    /// The dialog reads one line; the newline ends it, and an empty input makes the dialog cancel.
    /// </summary>
    private static async Task RunWithInput(IAsyncRelayCommand command, string input)
    {
        Console.SetIn(new StringReader(input + "\n"));
        await command.ExecuteAsync(null);
    }

    /// <summary>
    /// A new Guid name for each call keeps repeated runs from sharing a file.
    /// </summary>
    private static string TempPath(string extension)
        => Path.Combine(Path.GetTempPath(), Guid.NewGuid() + extension);

    [Fact]
    public void Rows_AreTheMembersWithTheirTypesAndAttributes()
    {
        var viewModel = ViewModelOver(new Sample());
        var rows = viewModel.Source.GetProperties();

        // Rows come in declaration order; the nested Header appears as a DynamicItem that has its
        // own rows, while Flags reads as its plain byte.
        Assert.Equal(["Flags", "Header", "Mode", "Name", "Grid"], rows.Cast<PropertyDescriptor>().Select(row => row.Name));
        Assert.Equal((byte)1, rows["Flags"]!.GetValue(viewModel.Source));
        Assert.Equal(typeof(DynamicItem), rows["Header"]!.PropertyType);
        var header = (DynamicItem)rows["Header"]!.GetValue(viewModel.Source)!;
        Assert.Equal(5, header.GetProperties()["SendSW"]!.GetValue(header));
        Assert.IsType<EnumTypeConverter>(rows["Mode"]!.Converter);
        // A char[] row names the "CharArrayEditTemplate" editor instead of showing as an ordinary
        // array.
        var editor = (PropertyGridEditorAttribute)rows["Name"]!.Attributes[typeof(PropertyGridEditorAttribute)]!;
        Assert.Equal("CharArrayEditTemplate", editor.TemplateKey);

        // A 2-D array becomes a MultiDimensionalArray whose Display description gives its lengths,
        // "2 * 3", and whose cells are named in row-major order, so [1,2] reads the last value, 6.
        // Cells are read on the object GetPropertyOwner returns, not on the grid wrapper.
        Assert.Equal(typeof(MultiDimensionalArray), rows["Grid"]!.PropertyType);
        var display = (DisplayAttribute)rows["Grid"]!.Attributes[typeof(DisplayAttribute)]!;
        Assert.Equal("Array Length : 2 * 3", display.Description);
        var grid = (MultiDimensionalArray)rows["Grid"]!.GetValue(viewModel.Source)!;
        var cells = grid.GetProperties();
        Assert.Equal(["[0,0]", "[0,1]", "[0,2]", "[1,0]", "[1,1]", "[1,2]"], cells.Cast<PropertyDescriptor>().Select(cell => cell.Name));
        Assert.Equal(6, cells["[1,2]"]!.GetValue(grid.GetPropertyOwner(null)));

        // Members and elements that hold null read as null.
        var empty = new DynamicItem(new Sample { Header = null!, Grid = null! });
        var emptyRows = empty.GetProperties();
        Assert.Null(emptyRows["Header"]!.GetValue(empty));
        Assert.Null(emptyRows["Grid"]!.GetValue(empty));
        // A one-element Header array holds null, so both the DynamicItem indexer and the cell row
        // give null.
        Assert.Null(new DynamicItem(new Header[1])["[0]"]);
        var units = MultiDimensionalArray.GetInstance(new Header[1]);
        Assert.Null(units.GetProperties()["[0]"]!.GetValue(units.GetPropertyOwner(null)));

        // The descriptor reads a member by name from whatever object it gets: a Header gives its
        // SendSW 5, while the wrapper over a Sample, which has no SendSW, gives null.
        var sendSW = new DynamicObjectPropertyDescriptor("SendSW", typeof(int), []);
        Assert.Equal(5, sendSW.GetValue(new Header()));
        Assert.Null(sendSW.GetValue(empty));
    }

    [Fact]
    public void EditingRows_WritesTheObjectAndRaisesTheChange()
    {
        var sample = new Sample();
        var viewModel = ViewModelOver(sample);
        var rows = viewModel.Source.GetProperties();
        var changed = new List<string?>();
        // Names are collected from the top wrapper and, below, from the nested Header wrapper, so
        // the order shows that each raised only its own change.
        viewModel.Source.PropertyChanged += (_, e) => changed.Add(e.PropertyName);

        rows["Mode"]!.SetValue(viewModel.Source, Mode.Auto);
        Assert.Equal(Mode.Auto, sample.Mode);

        var header = (DynamicItem)rows["Header"]!.GetValue(viewModel.Source)!;
        header.PropertyChanged += (_, e) => changed.Add("Header." + e.PropertyName);
        // Writing through the nested wrapper changes the Header inside sample, so edits reach the
        // object itself.
        header.GetProperties()["SendSW"]!.SetValue(header, 9);
        Assert.Equal(9, sample.Header.SendSW);
        Assert.Equal(["Mode", "Header.SendSW"], changed);

        var grid = (MultiDimensionalArray)rows["Grid"]!.GetValue(viewModel.Source)!;
        var cell = grid.GetProperties()["[1,0]"]!;
        var cellChanged = false;
        // The handler is registered on sample.Grid, the array itself, and SetValue goes through
        // the owner the grid hands out; both the write to [1,0] and the notification are expected.
        cell.AddValueChanged(sample.Grid, (_, _) => cellChanged = true);
        cell.SetValue(grid.GetPropertyOwner(cell), 40);
        Assert.Equal(40, sample.Grid[1, 0]);
        Assert.True(cellChanged);

        // A whole nested object is replaced through the indexer; members are set and read through dynamic syntax.
        var replacement = new Header();
        viewModel.Source["Header"] = replacement;
        Assert.Same(replacement, sample.Header);
        // This Sample has a null Header, so reading it through dynamic syntax gives null, while
        // Flags is written and read back as the byte 6.
        dynamic dynamicItem = new DynamicItem(new Sample { Header = null! });
        dynamicItem.Flags = (byte)6;
        Assert.Equal((byte)6, dynamicItem.Flags);
        Assert.Null(dynamicItem.Header);

        // Equal objects have their own wrappers, and a disposed wrapper is not handed out again.
        var first = new Pair();
        var twin = new Pair();
        // The two Pairs are equal, yet writing 2 through twin's wrapper must leave first at 0;
        // after Dispose, GetInstance must build a new wrapper for first.
        var firstItem = DynamicItem.GetInstance(first)!;
        DynamicItem.GetInstance(twin)!["Left"] = 2;
        Assert.Equal(0, first.Left);
        firstItem.Dispose();
        Assert.NotSame(firstItem, DynamicItem.GetInstance(first));
    }

    [Fact]
    public async Task Json_SavedAndLoadedThroughTheCommands()
    {
        var path = TempPath(".json");
        var sample = new JsonSample { Mode = Mode.Manual, Name = "XYZ".ToCharArray(), Values = [1.5, -2] };
        sample.Header.SendSW = 42;
        var viewModel = ViewModelOver(sample);

        // After saving, the view model is pointed at a fresh JsonSample, so the loaded values can
        // only come from the file.
        await RunWithInput(viewModel.DoSaveSimulationDataCommand, path);
        viewModel.UpdateSource(new JsonSample());
        await RunWithInput(viewModel.DoLoadSimulationDataCommand, path);

        var loaded = Assert.IsType<JsonSample>(viewModel.Source.Source);
        Assert.NotSame(sample, loaded);
        Assert.Equal(42, loaded.Header.SendSW);
        Assert.Equal(Mode.Manual, loaded.Mode);
        Assert.Equal("XYZ", new string(loaded.Name));
        Assert.Equal([1.5, -2], loaded.Values);
        File.Delete(path);
    }

    /// <summary>
    /// Sample takes 1 (Flags) + 4 + 2 (Header) + 4 (Mode, an int enum) + 2 × 2 (Name "QR") + 6 × 4
    /// (Grid) = 39 bytes packed. With align 4 each value starts at a multiple of min(4, its size):
    /// SendSW moves from 1 to 4 (3 bytes) and Mode from 10 to 12 (2 bytes), giving 44.
    /// </summary>
    [Theory]
    [InlineData(0, 39)]
    [InlineData(4, 44)]
    public async Task Binary_SavedAndLoadedThroughTheCommandsWithAlign(int align, int length)
    {
        var path = TempPath(".bin");
        // The initializer sets one cell of the default grid; the negative cell and SendSW check
        // that signed values come back with their sign.
        var sample = new Sample { Flags = 7, Mode = Mode.Auto, Name = "QR".ToCharArray(), Grid = { [1, 2] = -60 } };
        sample.Header.SendSW = -3;
        var viewModel = ViewModelOver(sample);
        viewModel.Align = align;

        await RunWithInput(viewModel.DoSaveSimulationDataCommand, path);
        Assert.Equal(length, new FileInfo(path).Length);
        viewModel.UpdateSource(new Sample());
        await RunWithInput(viewModel.DoLoadSimulationDataCommand, path);

        var loaded = Assert.IsType<Sample>(viewModel.Source.Source);
        Assert.Equal(7, loaded.Flags);
        Assert.Equal(-3, loaded.Header.SendSW);
        Assert.Equal(16, loaded.Header.Size);
        Assert.Equal(Mode.Auto, loaded.Mode);
        Assert.Equal("QR", new string(loaded.Name));
        // xUnit compares the two arrays element by element, so every cell must match.
        Assert.Equal(sample.Grid, loaded.Grid);
        File.Delete(path);
    }

    [Fact]
    public async Task CancelledOrUnhandledFile_LeavesTheDataAsItWas()
    {
        var sample = new Sample();
        var viewModel = ViewModelOver(sample);
        var source = viewModel.Source;

        // An empty line cancels the dialog, and Source must stay the same wrapper object.
        await RunWithInput(viewModel.DoLoadSimulationDataCommand, "");
        Assert.Same(source, viewModel.Source);

        // An upper-case .BIN name is expected to be handled by neither command: Save writes no
        // file, and Load of that name leaves the original sample in place.
        var path = TempPath(".BIN");
        await RunWithInput(viewModel.DoSaveSimulationDataCommand, path);
        Assert.False(File.Exists(path));
        await RunWithInput(viewModel.DoLoadSimulationDataCommand, path);
        Assert.Same(sample, viewModel.Source.Source);
    }

    [Fact]
    public async Task BinarySave_ThatCannotEncode_FailsAndClosesTheFile()
    {
        var path = TempPath(".bin");
        var viewModel = ViewModelOver(new TextSample());

        // The string in TextSample cannot be encoded, so SaveBinary must throw; the 10 second
        // limit turns a hang into a failure. Opening the file with FileShare.None afterwards
        // succeeds only if SaveBinary closed its handle.
        await Assert.ThrowsAsync<InvalidOperationException>(() => viewModel.SaveBinary(path).WaitAsync(TimeSpan.FromSeconds(10)));
        using (new FileStream(path, FileMode.Open, FileAccess.ReadWrite, FileShare.None)) { }
        File.Delete(path);

        // A device that refuses every write, where there is one: the flush fails.
        if (File.Exists("/dev/full"))
            await Assert.ThrowsAsync<IOException>(() => ViewModelOver(new Sample()).SaveBinary("/dev/full").WaitAsync(TimeSpan.FromSeconds(10)));
    }

    [Fact]
    public void ExpandedRow_KeepsItsStateAcrossAReload()
    {
        var viewModel = ViewModelOver(new Sample());
        // An expand event for the "Header" row records that row as expanded under its FullPath.
        viewModel.DoExpandedCommand.Execute(new CustomExpandEventArgs { IsExpanded = true, Row = new GridRow { FullPath = "Header" } });

        viewModel.UpdateSource(new Sample());
        // After UpdateSource with a new Sample, initializing events ask for each row's state: the
        // command is expected to set IsExpanded on the arguments, true for the remembered Header
        // path and false for Grid, which was never expanded.
        var header = new CustomExpandEventArgs { IsInitializing = true, Row = new GridRow { FullPath = "Header" } };
        var grid = new CustomExpandEventArgs { IsInitializing = true, Row = new GridRow { FullPath = "Grid" } };
        viewModel.DoExpandedCommand.Execute(header);
        viewModel.DoExpandedCommand.Execute(grid);

        Assert.True(header.IsExpanded);
        Assert.False(grid.IsExpanded);
    }
}
