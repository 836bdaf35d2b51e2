/*
 * A two-option switch that can also be turned off, driven through the State property. Leaving Off
 * moves the parts straight to fixed offsets. Switching between options runs the
 * animToOption1/animToOption2 storyboards instead, whose Completed handlers then place the text
 * panel. A left click turns Off back into the last chosen option and flips between the two
 * options. Every real change raises StateChanged after the new state is stored.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;

namespace FantasiaPhone {
  public partial class VerticalSwitch : UserControl {
    public VerticalSwitch() {
      InitializeComponent();
    }

    private string _info1, _info2, _title1, _title2;
    /// <summary>
    /// Only the selected option's info is shown; the other value is kept and displayed by the State
    /// setter when that option is chosen.
    /// </summary>
    public string Info1 { get { return _info1; } set { _info1 = value; if (_currState == SwitchState.Option1) textInfo.Text = value; } }
    public string Info2 { get { return _info2; } set { _info2 = value; if (_currState == SwitchState.Option2) textInfo.Text = value; } }
    public string Title1 { get { return _title1; } set { _title1 = value; title1.Text = value; } }
    public string Title2 { get { return _title2; } set { _title2 = value; title2.Text = value; } }
    /// <summary>
    /// Icons have no backing field and read and write the image sources directly.
    /// </summary>
    public ImageSource Icon1 { get { return image1.Source; } set { image1.Source = value; } }
    public ImageSource Icon2 { get { return image2.Source; } set { image2.Source = value; } }

    public event StateChangedHandler StateChanged;
    SwitchState _currState;
    /// <summary>
    /// Option that a click restores when the switch is turned back on from Off; starts as Option1.
    /// </summary>
    SwitchState _lastStateBeforeOff = SwitchState.Option1;
    public SwitchState State {
      get { return _currState; }
      set {
        // Assigning the current value does nothing and raises no event.
        if (_currState == value) {
          return;
        }
        switch (value) {
          case SwitchState.Off:

            // Because of the early return above, this always records the state being left.
            _lastStateBeforeOff = _currState;

            // turn off sub-swtich and push the control up, occupying the same place as when off
            rectBack.Visibility = Visibility.Collapsed;
            rectCheck.Visibility = Visibility.Collapsed;
            panelText.Visibility = Visibility.Collapsed;
            animToOption1.Stop(); animToOption2.Stop();
            transControls.Y = 0;
            // Only the panel of the option that was active stays visible.
            if (_currState == SwitchState.Option1) panelOption2.Visibility = Visibility.Collapsed;
            else panelOption1.Visibility = Visibility.Collapsed;
            break;
          case SwitchState.Option1:
            textInfo.Text = Info1;
            if (_currState == SwitchState.Off) {
              // if from off, animation jumps a bit so can't use it now
              rectBack.Visibility = rectCheck.Visibility = panelOption1.Visibility = panelOption2.Visibility = panelText.Visibility = Visibility.Visible;
              // This panelText offset matches the one animToOption1_Completed sets, so both routes
              // leave the text in the same place.
              Canvas.SetTop(panelText, 80);
              Canvas.SetTop(rectBack, -80);
              transControls.Y = -80;
            } else {
              animToOption1.Begin();
 
            }
            break;
          case SwitchState.Option2:
            textInfo.Text = Info2;
            if (_currState == SwitchState.Off) {
              // if from off, animation jumps a bit so can't use it now
              rectBack.Visibility = rectCheck.Visibility = panelOption1.Visibility = panelOption2.Visibility = panelText.Visibility = Visibility.Visible;
              Canvas.SetTop(panelText, -30);
              Canvas.SetTop(rectBack, 0);
              transControls.Y = 0;
            } else {
              animToOption2.Begin();
            }
            break;
          default:
            throw new ArgumentException("Unknown switch state: " + value);
        }

        _currState = value;
        // Raised after _currState changes, so handlers reading State see the new value.
        if (StateChanged != null) StateChanged(_currState);
      }
    }

    private void animToOption1_Completed(object sender, EventArgs e) {
      Canvas.SetTop(panelText, 80);
      panelText.Visibility = Visibility.Visible;
    }

    private void animToOption2_Completed(object sender, EventArgs e) {
      // Same offset the Option2 branch uses when leaving Off.
      Canvas.SetTop(panelText, -30);
      panelText.Visibility = Visibility.Visible;
    }

    /// <summary>
    /// Changes go through State, so they animate and raise StateChanged like any other assignment.
    /// </summary>
    private void panelControls_MouseLeftButtonDown(object sender, MouseButtonEventArgs e) {
      switch(_currState) {
        case SwitchState.Off:
          State = _lastStateBeforeOff;
          break;
        case SwitchState.Option1:
          State = SwitchState.Option2;
          break;
        case SwitchState.Option2:
          State = SwitchState.Option1;
          break;
        default:
          throw new ArgumentException("Unknown switch state: " + _currState);
      }
    }

  }
}
