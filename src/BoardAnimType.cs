/// <summary>
/// Six internal board animation kinds, numbered from zero in listed order.
/// </summary>
enum BoardAnimType { BUILD, VIBRATE, VIBRATEALL, WIN, LOSE, TILE };
