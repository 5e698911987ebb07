/*
 * Per-player state: ID, kill and death counts, a viewing position, current and previous keyboard
 * and mouse states, and a selected object.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;

namespace BrasaNia
{
	public class Player
	{
		private SpriteObj m_Selected;

		public int ID, Kills, Deaths;

		public float ViewingX
		{
			get { return ViewingPosition.X; }
			// This works because ViewingPosition is a field, so its X component is changed in
			// place.
			set { ViewingPosition.X = value; }
		}
		public float ViewingY
		{
			get { return ViewingPosition.Y; }
			set { ViewingPosition.Y = value; }
		}

		public Vector2 ViewingPosition = Vector2.Zero;
		public KeyboardState CurrentKeyboardState, OldKeyboardState;
		public MouseState CurrentMouseState, OldMouseState;

		public SpriteObj Selected
		{
			get { return m_Selected; }
			// Keeps the two-way link consistent: the old object's SelectedBy is cleared, and the
			// new one points back to this player. Null deselects.
			set
			{
				if (m_Selected != null)
					m_Selected.SelectedBy = null;
				m_Selected = value;
				if (value != null)
					value.SelectedBy = this;
			}
		}
	}
}
