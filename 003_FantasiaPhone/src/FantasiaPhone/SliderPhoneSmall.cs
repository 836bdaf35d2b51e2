namespace FantasiaPhone
{
    /// <summary>
    /// The slider of the brush panel: a SliderPhone whose changes name it as their sender.
    /// </summary>
    public class SliderPhoneSmall : SliderPhone
    {
        public new delegate void ValueChangedHandler(SliderPhoneSmall sender, double newValue);

        public new event ValueChangedHandler ValueChanged;

        public SliderPhoneSmall()
        {
            base.ValueChanged += (sender, newValue) =>
            {
                if (ValueChanged != null)
                    ValueChanged(this, newValue);
            };
        }
    }
}
