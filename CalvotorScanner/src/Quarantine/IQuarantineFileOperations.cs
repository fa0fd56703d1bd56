/*
 * Declares three quarantine file operations, each with its own result enum; only adding
 * distinguishes failures, separating a failed move, a lost source and an existing destination.
 */
namespace Calvotor.Scanner.Quarantine
{
	interface IQuarantineFileOperations
	{
		QuarantineFileOperationAddResult AddFile(string source, string quarantinePath);
		QuarantineFileOperationRemoveResult RemoveFile(string source);
		QuarantineFileOperationRevertResult RevertFile(string quarantinePath, string revertLocation);
	}


	enum QuarantineFileOperationAddResult
	{
		Success,
		FailureMoveFailed,
		FailureSourceLost,
		FailureDestExist,
	}

	enum QuarantineFileOperationRemoveResult
	{
		Success,
		Failure,
	}

	enum QuarantineFileOperationRevertResult
	{
		Success,
		Failure,
	}
}
