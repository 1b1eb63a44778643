using System.Runtime.CompilerServices;

// The tests reach Config (internal) as the program sets it up.
[assembly: InternalsVisibleTo("fub.Tests")]
