using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using Garlario.MAP.Common.Units.Guards;

namespace Garlario.MAP.Contracts.Services.Logging
{
	/// <summary>
	///   Uniquely identifies an <see cref="Activity" /> for <see cref="ActivityBlock" /> use.
	/// </summary>
	/// <remarks>Immutable</remarks>
	[DebuggerDisplay("{Id} / {ParentId.Id} /../ {RootId}")]
	public class ActivityId : IEquatable<ActivityId>
	{
		/// <summary>
		///   Characters that are not allowed in activity names:
		///   - asterisk
		///   - slash
		///   - question mark
		/// </summary>
		/// <remarks>
		///   These characters are transformed into the <see cref="ReplacementCharacter" /> during
		///   <see cref="ActivityId" /> construction.
		/// </remarks>
		public static readonly IReadOnlyList<char> IllegalCharacters = new List<char>
		{
			'*', '/', '?'
		};

		/// <summary>Root <see cref="ActivityId" /> if a parent is missing.</summary>
		public static readonly ActivityId None
			= new ActivityId(Guid.Empty, null, Guid.Empty, "Root", null, new Dictionary<string, string>(), null);

		/// <summary>
		///   The replacement character is actually used for various purposes and is meant
		///   to be used multiple times in a row accordingly.
		/// </summary>
		public const char ReplacementCharacter = '_';

		/// <summary>
		/// For a child of None the root id passed on is empty, and the private constructor then
		/// makes the child its own root.
		/// </summary>
		public ActivityId([NotNull] ActivityId parentId, [NotNull] string activityName, Severity? severityThreshold = null)
			: this(Guid.NewGuid(), parentId, parentId?.RootId ?? Guid.Empty, activityName, severityThreshold, new Dictionary<string, string>(),
				null)
		{
		}

		public ActivityId([NotNull] ActivityId parentId, [NotNull] string activityName, [NotNull] IReadOnlyDictionary<string, string> tags)
			: this(Guid.NewGuid(), parentId, parentId?.RootId ?? Guid.Empty, activityName, null, tags, null)
		{
		}

		public ActivityId([NotNull] ActivityId parentId, [NotNull] string activityName, [NotNull] IReadOnlyDictionary<string, string> tags,
			object context) : this(Guid.NewGuid(), parentId, parentId?.RootId ?? Guid.Empty, activityName, null, tags, context)
		{
		}

		public ActivityId([NotNull] ActivityId parentId, [NotNull] string activityName, [NotNull] IReadOnlyDictionary<string, string> tags,
			object context, Severity? severityThreshold) : this(Guid.NewGuid(), parentId, parentId?.RootId ?? Guid.Empty, activityName,
			severityThreshold, tags, context)
		{
		}

		private ActivityId(Guid id, ActivityId parentId, Guid rootId, string activityName, Severity? severityThreshold,
			[NotNull] IReadOnlyDictionary<string, string> tags, object context)
		{
			// Only a root, whose id equals its root id, may lack a parent. None qualifies because
			// its id and root id are the same.
			if (id != rootId)
			{
				PreCondition.AssertNotNull(parentId, nameof(parentId));
			}

			PreCondition.AssertNotNullOrEmpty(activityName, nameof(activityName));
			PreCondition.AssertNotNull(tags, nameof(tags));

			var name = IllegalCharacters.Aggregate(activityName,
				(current, illegalCharacter) => current.Replace(illegalCharacter, ReplacementCharacter));

			Id = id;
			ParentId           = parentId;
			Name               = name;
			// Chain and Tags read Name and ParentId, so both must be assigned before these lines.
			Chain              = GetChain();
			SeverityThreshold  = severityThreshold;
			Tags               = GetPathTags(tags);
			// Falls back to the tags argument rather than the merged Tags, so Context is never
			// null.
			Context            = context ?? tags;
			// An empty root id means the parent is None or absent, so this activity starts a new
			// tree and is its own root.
			RootId             = rootId != Guid.Empty ? rootId : id;
		}

		/// <summary>Unique activity id.</summary>
		public Guid Id { get; }

		/// <summary>Escaped activity name.</summary>
		[NotNull]
		public string Name { get; }

		/// <summary>Escaped activity chain.</summary>
		[NotNull]
		public string Chain { get; }

		/// <summary>Parent <see cref="ActivityId" />.</summary>
		[NotNull]
		public ActivityId ParentId { get; }

		/// <summary>Root <see cref="ActivityId" />.</summary>
		[NotNull]
		public Guid RootId { get; }

		/// <summary>
		/// Null when not given, and not inherited from the parent.
		/// </summary>
		public Severity? SeverityThreshold { get; }

		/// <summary>Tags that are being bubbled to logging targets upon output.</summary>
		[NotNull]
		public IReadOnlyDictionary<string, string> Tags { get; }

		/// <summary>Context object that initiated the activity.</summary>
		/// <remarks>Potentially useful for logging targets if it's present.</remarks>
		[NotNull]
		public object Context { get; }

		/// <summary>Retrieves the context object as the desired type or none, if incorrect.</summary>
		/// <typeparam name="TContext">Desired context type.</typeparam>
		/// <returns>Context object or none.</returns>
		public TContext GetContext<TContext>() where TContext : class
		{
			// Walks from this activity up through its parents and returns the nearest context of
			// the requested type. Because of the Context fallback, asking for a dictionary type
			// can return the tags. The walk ends after None, whose parent is null.
			var current = this;
			do
			{
				var typedContext = current.Context as TContext;
				if (typedContext != null)
				{
					return typedContext;
				}

				current = current.ParentId;
			} while (current != null);

			return null;
		}

		private string GetChain()
		{
			if (ParentId != null)
			{
				return GetChainNotNull();
			}

			return string.Empty;
		}

		/// <summary>
		/// Direct children of None start the chain without a separator: "Load", then its child
		/// "Load / Parse".
		/// </summary>
		private string GetChainNotNull() => ParentId.Equals(None) ? Name : $"{ParentId.Chain} / {Name}";

		/// <summary>
		/// Parent tags are copied first and own tags overwrite duplicate keys: parent {a=1} with
		/// own {a=2, b=3} gives {a=2, b=3}. The parent's Tags are already merged, so all ancestors
		/// are included.
		/// </summary>
		private Dictionary<string, string> GetPathTags(IReadOnlyDictionary<string, string> tags)
		{
			var dictionary = new Dictionary<string, string>();
			if (ParentId != null)
			{
				foreach (var pair in ParentId.Tags)
				{
					dictionary[pair.Key] = pair.Value;
				}
			}

			foreach (var pair in tags)
			{
				dictionary[pair.Key] = pair.Value;
			}

			return dictionary;
		}

		#region Equality

		/// <inheritdoc cref="IEquatable{T}" />
		public bool Equals(ActivityId other)
			=> !(other is null) &&
			   (ReferenceEquals(this, other) || Id.Equals(other.Id));

		/// <inheritdoc />
		public override bool Equals(object obj)
			=> Equals(obj as ActivityId);

		/// <inheritdoc />
		public override int GetHashCode()
		{
			// Equality uses only Id, so the hash must use only Id too.
			return Id.GetHashCode();
		}

		/// <inheritdoc />
		public override string ToString() => $"ActivityId({Id}: {Name})";

		#endregion

		/// <summary>
		/// Lists ancestors nearest first and stops before the root. For None, R, C, G nested in
		/// that order, G gives [C], C gives an empty list, and R gives [None].
		/// </summary>
		internal List<ActivityId> GetParents()
		{
			if (ParentId is null)
			{
				return new List<ActivityId>();
			}

			if (ParentId.Id == RootId)
			{
				return new List<ActivityId>();
			}

			var parents = new List<ActivityId> { ParentId };
			parents.AddRange(parents[0].GetParents());
			return parents;
		}
	}
}
