// The start: builds the game's scene and plays it from commands typed on standard input, one per
// line (README lists them); `quit` or the end of input quits the game.
var play = new Play(System.Console.Out);
play.Start();
string line;
while ((line = System.Console.ReadLine()) != null)
{
    if (!play.Execute(line)) return;
}
play.Execute("quit");
