using System.Collections.Generic;
using Foundation.Annotations;

namespace Foundation.Networking.DomainName {
	/// <summary>
	///     Encapsulates the response of name resolution.
	/// </summary>
	public sealed class DnsResponse {
		/// <summary>
		/// A shared instance with no questions and no answers. Its arrays are zero-length, so
		/// nothing can be stored in them.
		/// </summary>
		public static readonly DnsResponse Empty = new DnsResponse(new string[0], new DnsAnswer[0]);

		#region Fields

		private readonly IReadOnlyList<string> questions;
		private readonly IReadOnlyList<DnsAnswer> answers;

		#endregion

		/// <summary>
		///     Initializes a new instance of the <see cref="DnsResponse" /> class.
		/// </summary>
		/// <param name="questions">The questions.</param>
		/// <param name="answers">The answers.</param>
		public DnsResponse([NotNull] IReadOnlyList<string> questions, [NotNull] IReadOnlyList<DnsAnswer> answers) {
			Check.NotNull(questions, nameof(questions));
			Check.NotNull(answers, nameof(answers));
			this.answers = answers;
			this.questions = questions;
		}

		#region Public members

		#region Properties

		/// <summary>
		///     Gets the question of name resolution.
		/// </summary>
		public IReadOnlyList<string> Questions => questions;

		/// <summary>
		///     Gets the answer of name resolution.
		/// </summary>
		public IReadOnlyList<DnsAnswer> Answers => answers;

		#endregion

		#endregion
	}
}
