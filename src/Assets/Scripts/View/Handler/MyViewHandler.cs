using System;
using System.Linq.Expressions;
using Assets.Scripts.Domain;
using Assets.TK2DEasyBinding.Core;

namespace Assets.Scripts.View.Handler
{
    /// <summary>
    /// A screen: its view is the tk2dBinding object named by propertyExpression, shown and hidden
    /// through EasyBinding.
    /// </summary>
    public abstract class MyViewHandler
    {
        protected EasyBinding binding => EasySingleton<EasyBinding>.Instance;

        protected Save save => Main.Instance.save;

        protected abstract Expression<Func<object>> propertyExpression { get; }

        public bool IsVisible => binding.Transform(propertyExpression).gameObject.activeSelf;

        protected void OpenSelf()
        {
            binding.SetVisible(propertyExpression, true);
        }

        public virtual void Close()
        {
            binding.Close(propertyExpression);
        }

        /// <summary>Returns true when the press was handled.</summary>
        public virtual bool OnBackButton()
        {
            return false;
        }
    }
}
