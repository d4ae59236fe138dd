/*
 * Collects property-change notifications in a first-in, first-out queue and replays them later in
 * one pass.
 */
using System.Collections.Generic;
using System.Linq;
using TelviVo.ViewModel.Interfaces;

namespace TelviVo.ViewModelFramework.Spooling
{
    public class NotifyPropertyChangedSpooler
    {
        public NotifyPropertyChangedSpooler()
        {
            NotificationSpool = new Queue<NotifyPropertyChangedPayload<IViewModelBase>>();
        }

        public bool IsEmpty { get { return !(NotificationSpool.Any()); } }

        public Queue<NotifyPropertyChangedPayload<IViewModelBase>> NotificationSpool { get; }

        public void Enqueue<T>(T source, string path) where T : class, IViewModelBase
        {
            NotificationSpool.Enqueue(new NotifyPropertyChangedPayload<IViewModelBase>(source, path));
        }

        public void Unwind()
        {
            // Entries whose view model has been collected are skipped; the rest get
            // NotifyPropertyChanged with no names, and their path is not passed on.
            var filteredList = NotificationSpool.Where(i => i.Source != null);
            filteredList.ToList().ForEach(item => 
            {
                item.Source.NotifyPropertyChanged();
            });

            // Clearing also drops the skipped entries, so each entry is replayed at most once.
            NotificationSpool.Clear();
        }
    }
}
