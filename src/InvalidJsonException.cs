/*
 * An exception type with the three usual constructors, each passing its arguments on to Exception.
 */
using System;

public class InvalidJsonException: Exception {
	public InvalidJsonException () {}
	public InvalidJsonException (string message) : base (message) {}
	public InvalidJsonException (string message, Exception inner) : base(message, inner) {}
}
