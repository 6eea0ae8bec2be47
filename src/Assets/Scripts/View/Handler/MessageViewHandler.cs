/*
 * Base for message-style windows that tie their visibility to RateUsView.IsVisible, so subclasses
 * reuse that one window with their own texts and buttons.
 */
using System;
using System.Linq.Expressions;
using Assets.Scripts.Controllers;

namespace Assets.Scripts.View.Handler
{
    /// <summary>
    /// Окна сообщений и окно рейтинга.
    /// </summary>
    public abstract class MessageViewHandler : MyViewHandler
    {
        protected MessageViewHandler()
        {
            
        }

        protected override Expression<Func<object>> propertyExpression
        {
            get { return () => RateUsView.IsVisible; }
        }

        /// <summary>
        /// Closes the window and returns true to report the back press as handled.
        /// </summary>
        public override bool OnBackButton()
        {
            Close();
            return true;
        }
    }
}
