/*
 * Presents a monitoring unit's traffic to the view: messages become numbered history entries,
 * events become numbered event log entries, and stats snapshots update a list shown through a
 * filterable collection view. Subscriptions are made once in the constructor on the constructing
 * thread's dispatcher and are held until Dispose; the commands clear the lists, and Reset also
 * clears the unit's stats.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using DaldeDor.Interfaces;
using DaldeDor.UI.Extensions;
using DaldeDor.UI.Models.Logging;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Windows.Data;

namespace DaldeDor.UI.Views.Monitoring
{
    public partial class MonitoringViewModel : ObservableObject,IDisposable
    {
        private IMonitoringUnit monitoringUnit;
        /// <summary>
        /// Holds the three subscriptions so Dispose can end them together.
        /// </summary>
        CompositeDisposable disposables = new();
        [ObservableProperty]
        ObservableCollection<IMonitoringStats> _stats;

        /// <summary>
        /// Generated hook run when StatsFilterText is set; Refresh reruns FilterStats over every
        /// item.
        /// </summary>
        partial void OnStatsFilterTextChanged( string value )
        {
            StatsCollectionView.Refresh();
        }
        [ObservableProperty]
        string _statsFilterText;

        [ObservableProperty]
        ICollectionView _statsCollectionView;

        [ObservableProperty]
        ObservableCollection<LogEntry> _eventLogs;

        [ObservableProperty]
        ObservableCollection<LogEntry> _histories;

        /// <summary>
        /// The collections must exist before InitializeMonitoring, which wraps Stats in a view and
        /// adds to all three.
        /// </summary>
        public MonitoringViewModel( IMonitoringUnit monitoringUnit) : base() 
        {
            this.monitoringUnit = monitoringUnit;
            Stats = new ObservableCollection<IMonitoringStats>();
            EventLogs = new ObservableCollection<LogEntry>();
            Histories = new ObservableCollection<LogEntry>();

            InitializeMonitoring();
        }

        public void Dispose()
        {
            // Ends the subscriptions; the collections keep their entries.
            disposables.Dispose();
        }

        /// <summary>
        /// Filters the default view of Stats with FilterStats, and feeds the unit's messages, events
        /// and stats snapshots into the lists on the dispatcher until Dispose.
        /// </summary>
        private void InitializeMonitoring()
        {
            StatsCollectionView = CollectionViewSource.GetDefaultView(Stats);
            StatsCollectionView.Filter = FilterStats;
            // ObserveOn the current dispatcher makes every add run on the dispatcher of the thread
            // that built this view model.
            disposables.Add(monitoringUnit.Messages.ObserveOn(DispatcherScheduler.Current)
                .Subscribe(message => Histories.Add(MakeLog(message))));
            disposables.Add(monitoringUnit.Events.ObserveOn(DispatcherScheduler.Current)
                .Subscribe(eventLog => EventLogs.Add(MakeEvent(eventLog))));
            disposables.Add(monitoringUnit.Stats.ObserveOn(DispatcherScheduler.Current)
                .Subscribe(stats => Stats.Update(stats)));
        }

        [RelayCommand]
        void Reset()
        {
            monitoringUnit.ClearStats();
            Stats.Clear();
        }


        [RelayCommand]
        void ClearHistories() => Histories.Clear();
       

        [RelayCommand]
        void ClearEventLog() => EventLogs.Clear();

        private bool FilterStats( object obj)
        {
            // Blank or null text shows every item; otherwise a stats item is kept when its type
            // name contains the text, ignoring case, so "temp" keeps TemperatureStats; other
            // objects always pass.
            if (string.IsNullOrWhiteSpace(StatsFilterText))
                return true;

            if( obj is IMonitoringStats stats)
            {
                return stats.Type.Name.IndexOf(StatsFilterText, StringComparison.CurrentCultureIgnoreCase) >= 0;
            }
            return true;
        }

        /// <summary>
        /// Numbers continue from the last entry, as MakeEvent does for EventLogs, so once a clear
        /// empties the list numbering restarts at 0.
        /// </summary>
        private LogEntry MakeLog( IMonitoringMessage message)
            => new LogEntry()
            {
                Index = Histories.Count == 0 ? 0 : Histories[^1].Index + 1,
                TimeStamp = message.TimeOffset,
                Message = $" {message.Channel.ToString().ToUpper()} {message.Pub} {message.Sub} {message.Type}"
            };

        private LogEntry MakeEvent( IMonitoringEvent eventLog)
            => new LogEntry()
            {
                Index = EventLogs.Count == 0 ? 0 : EventLogs[^1].Index + 1,
                TimeStamp = eventLog.TimeOffset,
                Message = eventLog.Event,
            };
    }
}
