[Main]
{list}
[/]
