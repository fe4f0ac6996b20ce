/*
 * Callback that hands an Exception to whoever handles application errors.
 */
using System;

namespace NntpApp.nntp {
	public delegate void AppError(Exception error);
}
