// Working replacement of the SOLSATEC mobile API (a server that can't be had here): every
// endpoint the app calls, computed from data.json, with sessions, tokens, reset codes and PIN use
// kept in memory while it runs. Start: dotnet run --project stubs/SolsatecApi --urls http://127.0.0.1:5080
SolsatecApi.Api.Create(args).Run();
