// Fills each <select data-options="url"> with the JSON list that the url answers ({List: [...]}), one
// option per item: value from data-value (default Id), text from data-text (default Identifier); the
// current value stays selected. Each <input data-lookup="url"> gets suggestions (Code - Value) from
// url + '&query=' + what was typed.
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
    document.querySelectorAll('input[data-lookup]').forEach(function (input) {
        var list = document.createElement('datalist');
        list.id = input.id + '-list';
        input.parentNode.appendChild(list);
        input.setAttribute('list', list.id);
        input.addEventListener('input', function () {
            if (input.value.length < 2) return;
            fetch(input.getAttribute('data-lookup') + '&query=' + encodeURIComponent(input.value), { credentials: 'same-origin' })
                .then(function (r) { return r.json(); })
                .then(function (data) {
                    list.innerHTML = '';
                    (data.List || []).forEach(function (item) {
                        var o = document.createElement('option');
                        o.value = item.Code;
                        o.textContent = item.Code + ' - ' + item.Value;
                        list.appendChild(o);
                    });
                });
        });
    });
});
