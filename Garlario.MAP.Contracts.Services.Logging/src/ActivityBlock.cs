using System;
using System.Collections.Generic;
using System.Diagnostics;
using Garlario.MAP.Common.Units.Guards;

namespace Garlario.MAP.Contracts.Services.Logging
{
	/// <summary>
	///   Wraps an <see cref="Activity" /> in a block.
	/// </summary>
	/// <remarks>
	///   At the end of the block, all potentially nested activities will be ended alongside
	///   and the calling <see cref="Activity" /> will be restored.
	/// </remarks>
	public class ActivityBlock : IDisposable
	{
		/// <summary>
		/// Guid.ToString() starts with eight hex digits before the first hyphen, so block names
		/// show only that first group.
		/// </summary>
		private const int ShortGuidlength = 8;

		/// <summary>Activity id of the parent activity, calling the block.</summary>
		public ActivityId CallerActivityId { get; }

		/// <summary>Activity id of activity wrapped in this block.</summary>
		public ActivityId BlockActivityId { get; private set; }

		/// <summary>Determines if the activity wrapped in this block is active.</summary>
		protected bool IsActive { get; private set; }

		/// <summary>
		/// The block's id is read from Activity.Current right after the start rather than built
		/// here, so it is whichever activity the start left current.
		/// </summary>
		private void StartActivity([NotNull] ActivityId parentId, [NotNull] string name, IReadOnlyDictionary<string, string> tags,
			object context)
		{
			Activity.StartInternal(parentId, name, tags, context);
			BlockActivityId = Activity.Current;
			IsActive        = true;
		}

		#region Constructors

		/// <summary>
		/// Runs before every constructor body, so CallerActivityId is the activity that was current
		/// before this block starts its own. Dispose returns to it.
		/// </summary>
		private ActivityBlock()
		{
			CallerActivityId = Activity.Current;
			BlockActivityId  = ActivityId.None;
			IsActive         = false;
		}

		/// <summary>Starts a nested activity in a block, triggered by the current activity.</summary>
		/// <param name="name">Activity name.</param>
		public ActivityBlock([NotNull] string name) : this()
		{
			PreCondition.AssertNotNull(name, nameof(name));

			StartActivity(Activity.Current, name, null, null);
		}

		/// <summary>Starts a nested activity in a block, triggered by the current activity.</summary>
		/// <param name="name">Activity name.</param>
		/// <param name="tags">Tags.</param>
		public ActivityBlock([NotNull] string name, [NotNull] IReadOnlyDictionary<string, string> tags) : this()
		{
			PreCondition.AssertNotNull(name, nameof(name));
			PreCondition.AssertNotNull(tags, nameof(tags));

			StartActivity(Activity.Current, name, tags, null);
		}

		/// <summary>Starts a nested activity in a block, triggered by the current activity.</summary>
		/// <param name="name">Activity name.</param>
		/// <param name="context">Activity context.</param>
		public ActivityBlock([NotNull] string name, [NotNull] object context) : this()
		{
			PreCondition.AssertNotNull(name, nameof(name));
			PreCondition.AssertNotNull(context, nameof(context));

			StartActivity(Activity.Current, name, null, context);
		}

		/// <summary>Starts a nested activity in a block, triggered by the current activity.</summary>
		/// <param name="name">Activity name.</param>
		/// <param name="tags">Tags.</param>
		/// <param name="context">Activity context.</param>
		public ActivityBlock([NotNull] string name, [NotNull] IReadOnlyDictionary<string, string> tags, [NotNull] object context) : this()
		{
			PreCondition.AssertNotNull(name, nameof(name));
			PreCondition.AssertNotNull(tags, nameof(tags));
			PreCondition.AssertNotNull(context, nameof(context));

			StartActivity(Activity.Current, name, tags, context);
		}

		/// <summary>Starts a nested activity in a block, triggered by the given parent activity.</summary>
		/// <param name="parentId">Parent activity id.</param>
		/// <param name="name">Activity name.</param>
		public ActivityBlock([NotNull] ActivityId parentId, [NotNull] string name) : this()
		{
			PreCondition.AssertNotNull(parentId, nameof(parentId));
			PreCondition.AssertNotNull(name, nameof(name));

			StartActivity(parentId, name, null, null);
		}

		/// <summary>Starts a nested activity in a block, triggered by the given parent activity.</summary>
		/// <param name="parentId">Parent activity id.</param>
		/// <param name="name">Activity name.</param>
		/// <param name="tags">Tags.</param>
		/// <param name="context">Activity context.</param>
		protected ActivityBlock([NotNull] ActivityId parentId, [NotNull] string name, [CanBeNull] IReadOnlyDictionary<string, string> tags,
			[CanBeNull] object context) : this()
		{
			PreCondition.AssertNotNull(parentId, nameof(parentId));
			PreCondition.AssertNotNull(name, nameof(name));

			StartActivity(parentId, name, tags, context);
		}

		#endregion

		#region ToString

		private static string BlockName(ActivityId id) => $"ActivityBlock({id.Id.ToString().Substring(0, ShortGuidlength)},{id.Name})";

		/// <inheritdoc />
		public override string ToString() => BlockName(BlockActivityId);

		#endregion

		#region IDisposable Support

		/// <summary>
		///   Restores the calling <see cref="Activity" /> and ends all nested activities that are still
		///   active.
		/// </summary>
		/// <param name="disposing">True, if called by managed code?</param>
		protected virtual void Dispose(bool disposing)
		{
			// Only explicit disposal changes the activity state. The finalizer path clears
			// IsActive and never restores the caller.
			if (disposing)
			{
				VerifyBlockActivityIdAndEndActivity();
			}

			IsActive = false;
		}

		private void VerifyBlockActivityIdAndEndActivity()
		{
			// A different current activity means activities nested inside this block were left
			// open.
			if (!Activity.Current.Equals(BlockActivityId))
			{
				TryRecoverIncorrectBlockActivityId();
			}

			// This always ends back at the caller, whether or not the nested activities could be
			// unwound first.
			Activity.EndInternal(CallerActivityId);
		}

		private void TryRecoverIncorrectBlockActivityId()
		{
			// Unwinds only when this block's activity is an ancestor of the current one.
			// GetParents never lists an activity whose id is its root id, so a block around a root
			// activity skips this unwinding.
			if (Activity.Current.GetParents().Contains(BlockActivityId))
			{
				while (!Activity.Current.Equals(BlockActivityId))
				{
					// Each pass ends the innermost open activity by returning to its parent, until
					// the block's own activity is current again.
					Activity.EndInternal(Activity.Current.ParentId);
				}
			}
		}

		/// <summary>Restores the calling <see cref="Activity" /> and ends all nested activities that are still active.</summary>
		public void Dispose()
		{
			Dispose(true);
			// Explicit disposal has already ended the activities, so the finalizer is not run
			// afterwards.
			GC.SuppressFinalize(this);
		}

		#endregion

		//not required but incase somebody forgets to call Dispose() ;)
		/// <summary>Allows <see cref="ActivityBlock" /> automatic disposal on garbage collection.</summary>
		~ActivityBlock()
		{
			// Passes false so the activity state is not touched from the finalizer.
			Dispose(false);
		}
	}
}
