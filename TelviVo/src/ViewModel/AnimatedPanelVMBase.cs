using System;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Forms;
using TelviVo.DataModel.TransferObjects;
using System.Collections.Generic;
using Microsoft.AppCenter.Crashes;

namespace TelviVo.ViewModel
{
    /// <summary>
    /// Drives expand and collapse through bound toggles. The view animates whenever
    /// AnimatePanelHeightToggle or AnimateIconToggle flips, so only the change matters, not the
    /// value.
    /// </summary>
    public class AnimatedPanelVMBase : ViewModelBase
    {
        private int _rowCount;
        private double _panelHeight;
        private bool _isAnimating;
        private bool _canExpandPanel;
        private bool _animatePanelHeightToggle;
        private bool _animateIconToggle;
        private bool _panelIsExpanded;


        #region Properties

        /// <summary>
        /// The number of rows to display when the panel is expanded.
        /// </summary>
        public int RowCount
        {
            get { return _rowCount; }
            set { _rowCount = value; NotifyPropertyChanged("RowCount"); }
        }

        /// <summary>
        /// The height of each row in the expanded area.
        /// </summary>
        public int RowHeight { get; set; }

        /// <summary>
        /// The current height of the content panel. This panel will be expanded or collapsed by changing this value.
        /// </summary>
        public double PanelHeight
        {
            get { return _panelHeight; }
            set
            {
                _panelHeight = value;
                NotifyPropertyChanged("PanelHeight");
            }
        }

        /// <summary>
        /// The length of time, in milliseconds, that the animations should take.
        /// </summary>
        public int AnimationDuration { get; set; }

        /// <summary>
        /// Whether or not the panel is currently performing its animations. Use this to determine whether or not to respond immediately
        /// to requests to expand or change the size of the panel.
        /// </summary>
        public bool IsAnimating
        {
            get { return _isAnimating; }
            set { _isAnimating = value; NotifyPropertyChanged("IsAnimating"); }
        }

        /// <summary>
        /// Whether or not the panel has content to display within. If this value is false, then the panel should not be able to expand when requested.
        /// </summary>
        public bool CanExpandPanel
        {
            get { return _canExpandPanel; }
            set { _canExpandPanel = value; NotifyPropertyChanged("CanExpandPanel"); }
        }

        /// <summary>
        /// A value that should be toggled to true/false in code when the panel height should animate from its current size to its new size.
        /// </summary>
        public bool AnimatePanelHeightToggle
        {
            get { return _animatePanelHeightToggle; }
            set { _animatePanelHeightToggle = value; NotifyPropertyChanged("AnimatePanelHeightToggle"); }
        }

        /// <summary>
        /// A value that should be toggled to true/false in code when the icon should animate from its current orientation to its new orientation.
        /// </summary>
        public bool AnimateIconToggle
        {
            get { return _animateIconToggle; }
            set { _animateIconToggle = value; NotifyPropertyChanged("AnimateIconToggle"); }
        }

        /// <summary>
        /// Whether or not the panel is currently expanded. This value is used for determining whether or not to expand or collapse the panel.
        /// </summary>
        public bool PanelIsExpanded
        {
            get { return _panelIsExpanded; }
            set { _panelIsExpanded = value; NotifyPropertyChanged("PanelIsExpanded"); }
        }

        /// <summary>
        /// A command that should be invoked when the panel is tapped.
        /// </summary>
        public ICommand ExpandPanelTappedCommand { get { return new Command(ExpandPanel); }  }

        #endregion Properties

        #region Class Methods

        /// <summary>
        /// Hook for subclasses to adjust PanelHeight or CanExpandPanel just before ExpandPanel
        /// checks them; the base does nothing.
        /// </summary>
        public virtual void UpdateAnimationPropertiesBeforeExpand()
        {

        }

        /// <summary>
        /// Same hook, run before ChangePanelHeight checks IsAnimating.
        /// </summary>
        public virtual void UpdateAnimationPropertiesBeforeChangeHeight()
        {

        }

        public void ExpandPanel()
        {
            try
            {
                UpdateAnimationPropertiesBeforeExpand();
                
                // Taps during a running animation are dropped, not queued.
                if (IsAnimating == false)
                {
                    // Collapsing is always allowed and expanding needs CanExpandPanel; this equals
                    // CanExpandPanel || PanelIsExpanded.
                    if (CanExpandPanel == true || (CanExpandPanel == false && PanelIsExpanded == true))
                    {
                        IsAnimating = true;

                        AnimatePanelHeightToggle = !AnimatePanelHeightToggle;
                        AnimateIconToggle = !AnimateIconToggle;

                        // When opening, PanelIsExpanded turns true only after AnimationDuration;
                        // when closing it turns false at once. Either way IsAnimating clears
                        // AnimationDuration + 250 ms after the tap, e.g. 750 ms for 500.
                        if (PanelIsExpanded == false)
                        {
                            Task.Run(async () =>
                            {
                                await Task.Delay(AnimationDuration);
                                PanelIsExpanded = true;

                                await Task.Delay(250);
                                IsAnimating = false;
                            });
                        }
                        else
                        {
                            PanelIsExpanded = false;
                            Task.Run(async () =>
                            {
                                await Task.Delay(AnimationDuration + 250);
                                IsAnimating = false;
                            });
                        }
                    }
                }
            }
            catch (Exception x)
            {
                var properties = new Dictionary<string, string>
                {
                    {"Analytics Message", "Exception in AnimatedPanelVMBase method ExpandPanel."}
                };
                Microsoft.AppCenter.Crashes.Crashes.TrackError(x, properties);

                UoW.Logs.LogMessage(new LogDTO
                {
                    Message = "Exception in AnimatedPanelVMBase method ExpandPanel.",
                    Ex = x
                });
            }
        }

        /// <summary>
        /// Animates a new height for the panel without touching PanelIsExpanded or the icon toggle.
        /// </summary>
        public void ChangePanelHeight()
        {
            try
            {
                UpdateAnimationPropertiesBeforeChangeHeight();

                if (IsAnimating == false)
                {
                    IsAnimating = true;

                    AnimatePanelHeightToggle = !AnimatePanelHeightToggle;

                    Task.Run(async () =>
                    {
                        await Task.Delay(AnimationDuration + 250);
                        IsAnimating = false;
                    });
                }
            }
            catch (Exception x)
            {
                var properties = new Dictionary<string, string>
                {
                    {"Analytics Message", "Exception in AnimatedPanelVMBase method ChangePanelHeight."}
                };
                Microsoft.AppCenter.Crashes.Crashes.TrackError(x, properties);

                UoW.Logs.LogMessage(new LogDTO
                {
                    Message = "Exception in AnimatedPanelVMBase method ChangePanelHeight.",
                    Ex = x
                });
            }
        }
        #endregion Class Methods
    }
}
