// Stand-in for what let Unity's build read `Context.AdManager`, `Context.UncleBill` and `Context.BMPlatform`
// in files that only say `using PriveLio;`: PriveLio.Context is a namespace (other files say
// `using PriveLio.Context;`), and this alias names it in every file.
global using Context = PriveLio.Context;
