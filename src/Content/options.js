// Fills each <select data-options="url"> with the JSON list that the url answers ({List: [...]}), one
// option per item: value from data-value (default Id), text from data-text (default Identifier); the
// current value stays selected.
document.addEventListener('DOMContentLoaded', function () {
    document.querySelectorAll('select[data-options]').forEach(function (select) {
        var key = select.getAttribute('data-value') || 'Id', text = select.getAttribute('data-text') || 'Identifier';
        fetch(select.getAttribute('data-options'), { credentials: 'same-origin' })
            .then(function (r) { return r.json(); })
            .then(function (data) {
                var current = select.value;
                (data.List || []).forEach(function (item) {
                    if (String(item[key]) === current) return;
                    select.add(new Option(item[text], item[key]));
                });
            });
    });
});
