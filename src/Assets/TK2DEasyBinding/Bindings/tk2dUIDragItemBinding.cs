/*
 * Binds a boolean to whether a tk2dUIDragItem component is enabled.
 */
namespace Assets.TK2DEasyBinding.Bindings
{
    public class tk2dUIDragItemBinding: tk2dBinding
    {
        private bool currentValue;

        public tk2dUIDragItem Component;

        /// <summary>
        /// Component must be assigned. Value() returns this cached copy and does not read the
        /// component's enabled flag.
        /// </summary>
        public void Set(bool value)
        {
            Component.enabled = value;
            currentValue = value;
        }

        #region implemented abstract members of Binding
        public override void Init ()
        {
        }

        public override object Value ()
        {
            return currentValue;
        }

        public override void Set (object value)
        {
            Set((bool)value);
        }
        #endregion
    }
}
