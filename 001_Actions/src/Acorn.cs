/*
 * Acorn resource pack: its balance is the body's acorn cell, its icon key is "Nut", and its text
 * form is just the count.
 */
using System;
using UnityEngine;
using MsgPack.Serialization;


	[Serializable]
	public class Acorn : ResourcePack
	{
        public Acorn(int val = 0)
            : base(val)
        {
        }

        public override Cell<int> Current(PrimalBody body) {
            return body.acorn;
        }

        public override string iconName() {
            return "Nut";
        }

        public override string ToString() {
            return count.ToString();
        }
        
        /// <summary>
        /// Adds count times amount to the acorn balance.
        /// </summary>
        public override void Apply(PrimalBody body, int amount = 1)
        {
            body.acorn.value += count * amount;
        }
    }
