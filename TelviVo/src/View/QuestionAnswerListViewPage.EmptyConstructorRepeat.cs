/*
 * Declares part of a Xamarin.Forms content page, compiled from XAML, with a parameterless
 * constructor that does no work.
 */
using Microsoft.Practices.Unity;
using TelviVo.BusinessLayer;
using TelviVo.BusinessLayer.DataCollection;
using TelviVo.DataAccess;
using TelviVo.DataAccess.BusinessLayer;
using TelviVo.DependencyInterfaces;
using TelviVo.ViewModel;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;


namespace TelviVo.View
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class QuestionAnswerListViewPage : ContentPage
    {

        /// <summary>
        /// The body is empty, so this constructor adds no setup of its own.
        /// </summary>
        public QuestionAnswerListViewPage()
        {


        }


    }
}
