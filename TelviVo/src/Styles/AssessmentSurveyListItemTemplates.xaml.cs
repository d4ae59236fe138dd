/*
 * Code-behind for a Xamarin.Forms resource dictionary whose markup supplies its entries.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using TelviVo.CustomControls;
using TelviVo.ViewModel.ValueConverters;
using TelviVo.Behaviors;
using System.CodeDom.Compiler;

namespace TelviVo.Styles
{
	public partial class AssessmentSurveyListItemTemplates : ResourceDictionary
	{
		public AssessmentSurveyListItemTemplates()
		{
			// Loads the paired XAML's resources; without this call the dictionary stays empty.
			InitializeComponent();
		}
	}
}
