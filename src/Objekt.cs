/*
 * Holds a named map object with an id and image, placed on a node; the five-argument constructor
 * also records a destination in PortalWayTo, which otherwise stays null.
 */
using Microsoft.Xna.Framework.Graphics;

namespace SacculusStrategy
{
    public class Objekt
    {
        public Node onNode;
        public string Name;
        public Texture2D Image;
        public string ID;
        public string PortalWayTo;
        public Objekt(string name, string id, Texture2D image, Node onnode)
        {
            Name = name;
            ID = id;
            Image = image;
            onNode = onnode;
        }
        public Objekt(string name, string id, Texture2D image, Node onnode, string wayto)
        {
            Name = name;
            ID = id;
            Image = image;
            onNode = onnode;
            PortalWayTo = wayto;
        }
    }
}
