[Main]
{contentBoxBegin}
{searchType}
<input type="hidden" name="type" value="{type}">
<p><input type="text" name="q" value="{search}"> {category} <input type="submit" name="search" value="Search"></p>
{results}
{contentBoxEnd}
[/]

[Image Search]
{contentBoxBegin}
{searchType}
<input type="hidden" name="type" value="{type}">
<p><input type="text" name="q" value="{search}"> <input type="submit" name="search" value="Search"></p>
{results}
{contentBoxEnd}
[/]

[Image Search Results]
{paging}
{thumbnails}
[/]

[No Results]
<p>{no_results1}</p>
<p>{no_results2}</p>
<p>{no_results3}</p>
[/]
