// Runs the game server stand-in until the process is stopped (Ctrl+C or SIGTERM).
using Microsoft.Extensions.Hosting;

GameServer.Start().WaitForShutdown();
