/*
 * Resolves IDialogService through DependencyService on first access and caches it for later calls.
 */
using Xamarin.Forms;
using TelviVo.DataAccess.Interfaces;

namespace TelviVo.Services
{
    public class NotificationService
    {
        private static IDialogService _dialogService { get; set; }
        public static IDialogService DialogService => _dialogService ?? (_dialogService = DependencyService.Get<IDialogService>());
    }
}
