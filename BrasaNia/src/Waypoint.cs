/*
 * Keeps AI waypoints. A Waypoint is a destination with a type and a reverse flag, and AI_Info
 * holds them in a list used as a stack whose index 0 is the current waypoint. Adding inserts at
 * the front, so a new waypoint, such as one for collision avoidance, takes over at once, and
 * deleting it returns to the one beneath.
 */
using System.Collections.Generic;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace BrasaNia
{
    public class Waypoint
    {
        /// <summary>
        /// The type stays Standard from the field initializer.
        /// </summary>
        public Waypoint( Vector2 DestinationPos )
        {
            Destination = DestinationPos;
        }

        public Waypoint(Vector2 DestinationPos, WaypointTypes NewType)
        {
            Destination = DestinationPos;
            WaypointType = NewType;
        }

        public Vector2    OriginPosition = Vector2.Zero;
        public Vector2    Destination = Vector2.Zero;
        public bool       Reverse = false;

        //Default behavior is to move towards our target
        public WaypointTypes WaypointType = WaypointTypes.Standard;
    }

    public class AI_Info
    {
        public Waypoint CurrentWaypoint
        {
            get 
            {
                // Returns null when the list is empty, so callers must check before using the
                // result.
                if (WaypointList.Count > 0)
                {
                    return WaypointList[0];
                }
                return null;
            }
        }

        public Waypoint AddWaypoint( Vector2 Destination )
        {
            return AddWaypoint( Destination, WaypointTypes.Standard );
        }

        public Waypoint AddWaypoint( Vector2 Destination, WaypointTypes NewType )
        {
            Waypoint Wp = new Waypoint( Destination, NewType );
            // Inserting at 0 shifts every other entry down and makes the new waypoint current.
            WaypointList.Insert( 0, Wp );
            return Wp;
        }

        public Waypoint AddCollisionWaypoint( Vector2 Destination, bool bReverse )
        {
            Waypoint Wp = AddWaypoint( Destination, WaypointTypes.CollisionAvoidance );
            Wp.Reverse = bReverse;
            return Wp;
        }

        public void UpdateCurrentWaypoint( Vector2 NewDestination )
        {
            UpdateCurrentWaypoint( NewDestination, WaypointTypes.Standard );
        }

        /// <summary>
        /// On an existing waypoint only Destination changes, and its type and Reverse flag stay.
        /// WpType is used only when the list is empty.
        /// </summary>
        public void UpdateCurrentWaypoint(Vector2 NewDestination, WaypointTypes WpType)
        {
            Waypoint Wp = CurrentWaypoint;
            if (Wp != null)
            {
                Wp.Destination = NewDestination;
            }
            else
            {
                AddWaypoint(NewDestination, WpType);
            }
        }

        public WaypointTypes GetCurrentWaypointType()
        {
            Waypoint Wp = CurrentWaypoint;
            if (Wp != null)
            {
                return Wp.WaypointType;
            }
            return WaypointTypes.None;
        }

        public Waypoint DeleteCurrentWaypoint()
        {
            return DeleteWaypoint( CurrentWaypoint );
        }

        public Waypoint DeleteWaypoint( Waypoint wp )
        {
            // Remove matches by reference, because Waypoint does not override Equals. It removes
            // only the first match and does nothing for a waypoint that is not in the list,
            // including null from an empty list. The return value is the new current waypoint,
            // which may be null.
            WaypointList.Remove( wp );
            return CurrentWaypoint;
        }

        public float    TargetDistance = 100;
        public float    BackOffDistance = 50;
        public bool     BackingUp = false;

        //When we crash into a wall, this determines our waypoint position
        public Vector2  CollisionPosition = Vector2.Zero;
        
        public List<Waypoint>  WaypointList = new List<Waypoint>();
    }
}
