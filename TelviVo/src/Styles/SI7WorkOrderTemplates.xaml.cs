/*
 * Code-behind whose constructor loads this Xamarin.Forms resource dictionary's entries from its
 * XAML.
 */
using Xamarin.Forms.Xaml;
namespace TelviVo.Styles
{
    public partial class SI7WorkOrderTemplates : global::Xamarin.Forms.ResourceDictionary
    {
    	public SI7WorkOrderTemplates ()
    	{
    		this.InitializeComponent ();
    	}
    }
}
