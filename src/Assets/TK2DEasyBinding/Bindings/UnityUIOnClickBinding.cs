using System;
using UnityEngine.UI;

namespace Assets.TK2DEasyBinding.Bindings
{
    /// <summary>Binds an action to a Unity UI Button's click; onClickOptional runs on each click too.</summary>
    public class UnityUIOnClickBinding : tk2dBinding
    {
        public static Action onClickOptional;

        private Button button;

        public override void Init()
        {
            button = GetComponent<Button>();
        }

        public override void Set(object value)
        {
            var action = (Action) value;
            button.onClick.RemoveAllListeners();
            button.onClick.AddListener(() =>
            {
                onClickOptional?.Invoke();
                action();
            });
        }
    }
}
