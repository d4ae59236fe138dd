/*
 * Creates a Xamarin.Forms page whose layout comes from compiled XAML.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace TelviVo.View
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class QuestionAnswerPage : ContentPage
    {
        public QuestionAnswerPage()
        {
            // Loads the XAML markup; named controls stay unset until this call runs.
            InitializeComponent();
        }
    }
}
