using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Assets.MeldeFen.Common.Utils;
using Assets.Scripts;
using Assets.Scripts.VK;
using UnityEngine;

namespace Player
{
    /// <summary>
    /// The web page's part in a WebGL run: it answers what the game asks through
    /// Application.ExternalCall, after the call returns as a browser would, and points the game at
    /// the game server stand-in on 127.0.0.1. Its billing answers unpaid unless a test pays.
    /// </summary>
    public class WebPage : IDisposable
    {
        private static bool pays;
        private readonly Queue<Action> replies = new Queue<Action>();
        private readonly string playerId;

        public WebPage(string serverFolder, string playerId)
        {
            this.playerId = playerId;
            pays = false;
            Server = new GameServer(serverFolder);
            Application.ExternalCallHandler = (name, args) => replies.Enqueue(() => Answer(name, args));
        }

        public GameServer Server { get; }

        public bool Busy => replies.Count > 0;

        /// <summary>For tests only: the page's billing pays from now on.</summary>
        public static void PayInTests() => pays = true;

        public void RunReplies()
        {
            while (replies.Count > 0) replies.Dequeue()();
        }

        private void Answer(string name, object[] args)
        {
            Debug.Log("[page] " + name + " " + string.Join(" ", args));
            switch (name)
            {
                case "Unity_OnWebGLStart":
                    Main.Instance.WebGL_SetPlayerId(new JsonArgs {playerId = playerId, serviceUrl = Server.Url}.Serialize());
                    break;
                case "Unity_PurshaseProduct":
                    var lot = S.ShopLots.First(l => l.productId == (string) args[0]);
                    if (!pays)
                    {
                        Debug.Log("[page] payment refused: unpaid");
                        break;
                    }
                    Server.GrantHints(playerId, lot.hints);
                    Main.Instance.WebGL_OnPurchase();
                    break;
                case "Unity_GetUploadUrl":
                    Main.Instance.WebGL_OnGotUploadUrl(new JsonArgs {uploadUrl = Server.Url + "wall/upload", isQuestion = (bool) args[0]}.Serialize());
                    break;
            }
        }

        public void Dispose()
        {
            Server.Dispose();
            Application.ExternalCallHandler = null;
        }
    }
}
