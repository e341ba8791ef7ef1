using System;

namespace Telsavex.ADOM.Common.Helpers
{
    /// <summary>
    /// Checks the output of a command line. If it returns true, we will assume the
    /// command is executed correctly, otherwise, we will assume this execution is failed.
    /// </summary>
    /// <param name="output">output of the command line, not null</param>
    public delegate bool CommanLineCommandSuccessChecker(String output);
}
