/*
 * Pairs a clickable rectangle and label with a callback and a visibility flag.
 */
using System;
using Microsoft.Xna.Framework;

namespace SacculusStrategy
{
    public class InterfaceButton
    {
        public Rectangle Rectangle;
        public string Text;
        public Action<bool> Action;
        public bool Visible;
        public void RaiseAction()
        {
            // Always passes true; a null Action throws NullReferenceException here.
            Action(true);   
        }
        public InterfaceButton(Rectangle rect,string text,bool visible, Action<bool> action)
        {
            Rectangle = rect;
            Text = text;
            Visible = visible;
            Action = action;
        }

    }
}
