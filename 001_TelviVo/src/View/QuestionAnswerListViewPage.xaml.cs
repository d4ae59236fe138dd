using System.Runtime.CompilerServices;
using Microsoft.Practices.Unity;
using Xamarin.Forms.Xaml;
using Xamarin.Forms;
using TelviVo.Core;
using TelviVo.SQLiteAccess;
using TelviVo.Response;

namespace TelviVo.View
{
    public partial class QuestionAnswerListViewPage : ContentPage
    {
        public QuestionAnswerListViewPage()
        {
            InitializeComponent();
            // Sets the back button title shown on pages pushed above this one, not here.
            NavigationPage.SetBackButtonTitle(this, "");
        }
    }
}
