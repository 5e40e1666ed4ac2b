// Stand-in for the Windows API Code Pack's shell file dialogs: ShowDialog names the filters on the
// console and reads the file name from standard input; an empty line or end of input cancels.
using System.Collections.ObjectModel;

namespace Microsoft.WindowsAPICodePack.Dialogs;

public enum CommonFileDialogResult
{
    None,
    Ok,
    Cancel
}

public class CommonFileDialogFilter(string displayName, string extensionList)
{
    public override string ToString() => $"{displayName} ({extensionList})";
}

public abstract class CommonFileDialog(string action)
{
    public Collection<CommonFileDialogFilter> Filters { get; } = new();

    public string FileName { get; private set; } = "";

    public CommonFileDialogResult ShowDialog()
    {
        Console.WriteLine($"{action} file [{string.Join(", ", Filters)}], empty to cancel:");
        FileName = Console.ReadLine()?.Trim() ?? "";
        return FileName.Length == 0 ? CommonFileDialogResult.Cancel : CommonFileDialogResult.Ok;
    }
}

public class CommonOpenFileDialog() : CommonFileDialog("Open");

public class CommonSaveFileDialog() : CommonFileDialog("Save");
