[Main]
{contentBoxBegin}
<table class="columns"><tr>
<td class="categories">{categories}
<p><input type="button" value="New category" onclick="doCmd('new_category')"> {buttonDelete}</p></td>
<td class="content">{viewNewsgroup}</td>
</tr></table>
{contentBoxEnd}
[/]

[ViewNewsgroup]
<p>Name: <input type="text" name="categoryName" value="{categoryName}"></p>
<p>Search: <input type="text" name="search" value="{search}"> {filters}
<input type="submit" value="Filter"></p>
{newsgroups}
<p><input type="button" value="Save" onclick="doCmd('save')">
<input type="button" value="Cancel" onclick="doCmd('cancel')">
<a href="{linkBack}">Back</a></p>
[/]

[ButtonDelete]
<input type="button" value="Delete category" onclick="doCmd('delete_category')">
[/]

[ButtonDeleteDisabled]
<input type="button" value="Delete category" disabled="disabled">
[/]
