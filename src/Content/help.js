// Help: the help text of the page (Page/Help for the body's data-page-key, "/Controller/Action") shows in
// #page-help; clicking a field's help icon (img.custom-field-help, helpId = the field key) shows that field's help.
document.addEventListener('DOMContentLoaded', function () {
    var key = (document.body.getAttribute('data-page-key') || '').split('/');
    if (key.length < 3) return;
    function help(fieldKey, then) {
        var params = new URLSearchParams({ act: key[2] });
        if (fieldKey) params.set('key', fieldKey);
        fetch('/Page/Help/' + encodeURIComponent(key[1]) + '?' + params, { credentials: 'same-origin' })
            .then(function (r) { return r.json(); })
            .then(then);
    }
    var box = document.getElementById('page-help');
    if (box) help(null, function (page) {
        if (page.HelpText) { box.textContent = page.HelpText; box.hidden = false; }
    });
    document.addEventListener('click', function (e) {
        var icon = e.target.closest && e.target.closest('.custom-field-help');
        if (!icon) return;
        e.preventDefault(); // the icon sits in the field's label: a click shows help, it does not toggle the field
        var text = icon.nextElementSibling;
        if (text && text.className === 'field-help') return text.remove();
        help(icon.getAttribute('helpId'), function (field) {
            text = icon.parentNode.insertBefore(document.createElement('span'), icon.nextSibling);
            text.className = 'field-help';
            text.textContent = field.HelpText || 'No help is available for this field.';
        });
    });
});
