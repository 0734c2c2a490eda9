/*
 * Gold resource pack: its balance is the body's gold cell, its icon key is "Coin", and its text is
 * the count; it needs an explicit count.
 */
using System;
using UnityEngine;
using MsgPack.Serialization;


	[Serializable]
	public class Gold : ResourcePack
	{
        public Gold(int val)
            : base(val)
        {
        }

        public override Cell<int> Current(PrimalBody body) {
            return body.gold;
        }

        public override string iconName() {
            return "Coin";
        }

        public override string ToString() {
            return count.ToString();
        }
    }
