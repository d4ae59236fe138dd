/*
 * Builds a Xamarin.Forms resource dictionary whose entries come from its paired XAML.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace TelviVo.Styles
{
    public partial class SurveyMapListItemTemplates : ResourceDictionary
    {
		public SurveyMapListItemTemplates()
		{
			// Without this call, none of the XAML-declared resources are added.
			InitializeComponent();
		}
	}
}
