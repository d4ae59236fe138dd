/*
 * Xamarin.Forms page code-behind that loads its XAML layout and blanks its back-button title.
 */
using Xamarin.Forms;
using System.Runtime.CompilerServices;

namespace TelviVo.View
{
	public partial class AssessmentInstanceLandingPage : ContentPage
	{
		public AssessmentInstanceLandingPage ()
		{
			InitializeComponent ();
            // An empty title makes pages pushed from here show a back button without text.
            NavigationPage.SetBackButtonTitle(this, "");
        }
	}
}
