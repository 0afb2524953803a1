using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

[assembly: Guid("6f1d2c84-3b5e-4a7f-9c21-8e4d0b7a5f13")]
[assembly: InternalsVisibleTo("MelroLia.Tests")]
