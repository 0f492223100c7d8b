/*
 * Mirrors one object of the server's world on the client. Server messages arrive as plain method
 * calls, which first store any new position, rotation, state or property and then raise the
 * matching event, so handlers already read the new values. Each event fires only if something has
 * subscribed. The Request methods go the other way, through NetGame.Instance.Server, so NetGame
 * must have connected before any of them is called.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using MMO.Common;
using MMO.Common.NetData;

namespace MMO.Client.Unity
{
	/// <summary>
	/// A networked object as the server tells of it: each server message updates it and raises its
	/// event; the Request methods go to the server.
	/// </summary>
	public class Item
	{
		/// <summary>
		/// Kept only to hand the previous state to StateChanged.
		/// </summary>
		private EItemStates m_eState;

		public Item(int iId, Vector3 vPosition, EItemStates eState)
		{
			Id = iId;
			Position = vPosition;
			m_eState = eState;
			// Starts empty, so Team reads 0 until a team property arrives.
			Property = new Dictionary<string, object>();
		}

		public event Action<Item, ItemMoved> Moved;
		public event Action<Item, Vector3> LookingTo;
		/// <summary>
		/// Handlers get the new state first and the old one second.
		/// </summary>
		public event Action<EItemStates, EItemStates> StateChanged;
		public event Action<Item> Teleported;
		/// <summary>
		/// Fires once per SetProperties batch and carries no keys, whereas PropertyChanged fires
		/// for each single change with its name and value.
		/// </summary>
		public event Action<Item> SetProperty;
		public event Action<Item, bool> VisibilityChanged;
		public event Action<Item, string, object> PropertyChanged;
		public event Action<string> OnShowEmoji;

		public int Id { get; private set; }
		public Dictionary<string, object> Property { get; private set; }
		public Vector3 Position { get; private set; }
		public float Rotation { get; private set; }
		public bool IsAiUser { get; set; }
		public bool IsServerAiUser { get; set; }
		public bool IsStaticPos { get; set; }

		public bool IsMine
		{
			get { return this is Items.MyItem; }
		}

		public int Team
		{
			get
			{
				object team;
				// The value must be a boxed int: a stored 1 gives 1, while a missing key or a
				// value of another type, such as a long, gives 0.
				return Property.TryGetValue("team", out team) && team is int ? (int)team : 0;
			}
		}

		public void RequestMove(Vector3 vPosition, Vector3 vVelocity, bool bMove)
		{
			NetGame.Instance.Server.RequestMove(this, vPosition, vVelocity, bMove);
		}

		public void RequestLookToPoint(Vector3 vPoint)
		{
			NetGame.Instance.Server.RequestLookToPoint(this, vPoint);
		}

		public void RequestAttack(int iSlotId)
		{
			NetGame.Instance.Server.RequestAttack(this, iSlotId);
		}

		public void Move(Vector3 vPosition, ItemMoved moved)
		{
			Position = vPosition;
			if (Moved != null)
				Moved(this, moved);
		}

		public void LookTo(Vector3 vPoint)
		{
			if (LookingTo != null)
				LookingTo(this, vPoint);
		}

		public void ChangeState(EItemStates eState)
		{
			EItemStates eOldState = m_eState;
			m_eState = eState;
			if (StateChanged != null)
				StateChanged(eState, eOldState);
		}

		public void Teleport(Vector3 vPosition, float fRotation)
		{
			Position = vPosition;
			Rotation = fRotation;
			if (Teleported != null)
				Teleported(this);
		}

		public void SetProperties(Dictionary<string, object> properties)
		{
			// Merges the batch: given keys overwrite old values and all other keys stay;
			// properties must not be null.
			foreach (var pair in properties)
				Property[pair.Key] = pair.Value;
			if (SetProperty != null)
				SetProperty(this);
		}

		public void ChangeProperty(string strName, object value)
		{
			Property[strName] = value;
			if (PropertyChanged != null)
				PropertyChanged(this, strName, value);
		}

		public void ChangeVisibility(bool bVisible)
		{
			if (VisibilityChanged != null)
				VisibilityChanged(this, bVisible);
		}

		public void ShowEmoji(string strEmoji)
		{
			if (OnShowEmoji != null)
				OnShowEmoji(strEmoji);
		}
	}
}
