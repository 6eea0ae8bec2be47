/*
 * Binds a boolean to the active state of this GameObject. Inversion lets a true value hide it.
 */
namespace Assets.TK2DEasyBinding.Bindings
{
    public class tk2dVisibilityBinding: tk2dBinding
    {
        public bool Inverted = false;
        private bool currentValue;

        /// <summary>
        /// currentValue holds the active state after inversion. Value() inverts it again, so
        /// callers get back the value they passed in.
        /// </summary>
        public void Set(bool value)
        {
            if (Inverted)
            {
                value = !value;
            }
            gameObject.SetActive(value);
            currentValue = value;
        }

        #region implemented abstract members of Binding
        public override void Init ()
        {
        }

        public override object Value ()
        {

            if (Inverted)
            {
                return !currentValue;
            }
            return currentValue;
        }

        public override void Set (object value)
        {
            Set((bool)value);
        }
        #endregion
    }
}
