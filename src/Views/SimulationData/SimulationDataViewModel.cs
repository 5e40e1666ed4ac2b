/*
 * Keeps the edited object wrapped as a DynamicItem in Source and moves it to and from JSON or
 * binary files. The save and load commands pick a file through a dialog and choose the format by
 * its extension. Loads read into the runtime type of the current object and pass the result to
 * UpdateSource. A map keeps each grid row's expanded state by its path.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using DevExpress.Xpf.PropertyGrid;
using DaldeDor.Buffers;
using DaldeDor.Serializer.Binary;
using DaldeDor.Units.Recorder;
using DaldeDor.UI.Descriptors.Dynamic;
using Microsoft.WindowsAPICodePack.Dialogs;
using MVVMToolKit.Interfaces;
using System.IO;
using System.Text.Json;
using System.Windows;

namespace DaldeDor.UI.Views.SimulationData
{
    public partial class SimulationDataViewModel : ObservableObject
    {
        private DynamicItem _source;
        public DynamicItem Source
        {
            get => _source;
            private set
            {
                SetProperty(ref _source, value);
            }
        }

        /// <summary>
        /// Runtime type of the wrapped object, or null while there is no Source; both loaders read
        /// into this type, so a Source must be in place before loading.
        /// </summary>
        private Type? Type => _source?.Source?.GetType();
        
        [ObservableProperty]
        private bool _isReadOnly;
        
        /// <summary>
        /// Passed as the align argument to both the binary save and the binary load.
        /// </summary>
        public int Align { get; set; }

        /// <summary>
        /// Expanded state keyed by full row path; nothing in this class clears it, so it outlives
        /// Source changes.
        /// </summary>
        private Dictionary<string,bool> expandedState = new();
    
        // 속성 목록 JSON 문자열로 변환
        public string CreateJsonData(JsonSerializerOptions? options = null)
        {
            // Uses indented output when no options are given, and returns an empty string when
            // Source is null.
            return Source?.Save(options ?? new JsonSerializerOptions() { WriteIndented = true }) ?? "";
        }

        public void LoadJsonData(string jsonString)
        {
            var instance = JsonSerializer.Deserialize(jsonString,Type);
            UpdateSource(instance);
            
        }
        public Task SaveBinary(string path, int align = 0)
        {
            // FileMode.Create creates or truncates the file before encoding runs; the final true
            // opens it for asynchronous I/O.
            var stream = new FileStream(path, FileMode.Create, FileAccess.Write, FileShare.Read, 4096, true);
            // Continuations on the returned task run asynchronously, so awaiting callers are not
            // resumed inline inside the stream continuation below.
            var tcs = new TaskCompletionSource(TaskCreationOptions.RunContinuationsAsynchronously);
            var serializer = new BinarySerializer(align, true);
            // With no Source, the dereference of _source throws inside this try, so the returned
            // task faults instead of the call throwing.
            try
            {

                // When Encode returns false nothing is written; the catch below closes the stream
                // and fails the task.
                if (serializer.Encode(_source.Source, out var buffer))
                {
                    // The flush runs only when the write succeeded; the stream is disposed either
                    // way, and a write, flush or close fault ends the task with its error.
                    stream.WriteAsync(buffer.AsMemory()).AsTask().ContinueWith(v => v.IsCompletedSuccessfully ? stream.FlushAsync() : v).Unwrap().ContinueWith(v =>
                    {
                        try
                        {
                            stream.Dispose();
                            v.GetAwaiter().GetResult();
                            tcs.TrySetResult();
                        }
                        catch (Exception e)
                        {
                            tcs.TrySetException(e);
                        }
                    });
                }
                else throw new InvalidOperationException($"{Type?.Name} cannot be written as binary data.");
            }
            catch (Exception e)
            {
                tcs.TrySetException(e);
                stream.Dispose();
            }

            // Returned before the write finishes; callers await it to learn the outcome.
            return tcs.Task;
        }

        public async Task LoadBinary(string path, int align = 0)
        {
            var player = new BinaryPlayerSchema(path, Type, align);
            try
            {
                var instance = await player.ReadAsync();
                    
                UpdateSource(instance);
            }
            finally
            {
                // The player is released even when the read throws, and Source changes only after
                // a successful read.
                await player.DisposeAsync();
            }
        }
        public void UpdateSource(object? source)
            {
            // Null input leaves the current Source untouched.
            if (source == null) return;
            var oldSource = Source;
            
                // Clearing first makes the later assignment a real change, so listeners are
                // notified even when the same DynamicItem is set again.
                Source = null;
                // When the object is the one already wrapped, the existing wrapper is kept.
                if (source != oldSource?.Source)
                {
                    
                    if (source is DynamicItem item)
                    {
                    oldSource = item;
                    }
                    else
                    {
                    
                        oldSource = DynamicItem.GetInstance(source);
                    }
                }
                Source = oldSource;
            }

        /// <summary>
        /// Dialogs match by their context's ViewModel; other windows match by DataContext or
        /// Content reference.
        /// </summary>
        Window? GetWindow()
        {
            foreach (Window w in Application.Current.Windows)
            {
                if (w is IDialog dialog)
                {
                    if (dialog.DataContext is IDialogContext context && Equals(context.ViewModel, this))
                        return w;

                    // A dialog that does not match never gets the DataContext and Content check.
                    continue;
                }

                if (ReferenceEquals(w.DataContext, this) || ReferenceEquals(w.Content, this))
                    return w;
            }

            return null;
        }
        [RelayCommand]
        private async Task DoSaveSimulationData()
        {
            var dlg = new CommonSaveFileDialog();
            dlg.Filters.Add(new CommonFileDialogFilter("Data File", "*.bin"));
            dlg.Filters.Add(new CommonFileDialogFilter("Json File", "*.json"));
            if (CommonFileDialogResult.Ok == dlg.ShowDialog())
            {
                var path = dlg.FileName;
                var ext = Path.GetExtension(path);

                // The extension match is case-sensitive, so a name ending in any other spelling or
                // extension saves nothing.
                switch (ext)
                {
                    case ".json":
                        // Save as Json

                        var json = CreateJsonData();
                        await File.WriteAllTextAsync(path, json).ConfigureAwait(false);
                        break;
                    case ".bin":
                        // Awaited so encoding and write errors surface from the command.
                        await SaveBinary(path, Align);
                        break;
                }
            }
        }
        [RelayCommand]
        private async Task DoLoadSimulationData()
        {
            var dlg = new CommonOpenFileDialog();
            dlg.Filters.Add(new CommonFileDialogFilter("Data File", "*.bin"));
            dlg.Filters.Add(new CommonFileDialogFilter("Json File", "*.json"));
            if (CommonFileDialogResult.Ok == dlg.ShowDialog())
            {
                var path = dlg.FileName;
                var ext = Path.GetExtension(path);

                // The match is case-sensitive here too; other extensions load nothing.
                switch (ext)
                {
                    case ".json":
                        // Load from Json

                        var json = await File.ReadAllTextAsync(path);
                        LoadJsonData(json);

                        break;
                    case ".bin":
                        // Load from Binary
                        await LoadBinary(path, Align);
                        break;
                }
            }
        }
        [RelayCommand]
        private void DoExpanded(CustomExpandEventArgs args)
        {
            // A row being initialized takes its saved state if one exists and otherwise keeps the
            // grid default; later user toggles are recorded.
            if (args.IsInitializing)
            {

                if (expandedState.TryGetValue(args.Row.FullPath, out bool isExpand))
                    args.IsExpanded = isExpand;
            }
            else
            {
                expandedState[args.Row.FullPath] = args.IsExpanded;
            }
        }
        
    }
}
