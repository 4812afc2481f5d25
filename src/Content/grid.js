// Fills each <table data-grid="url"> with the rows of the JSON list that the url answers (a ListView's List,
// or an array). Each <th data-field="A.B"> shows that value; data-link="/X/Details/{Id}" makes it a link, and
// data-post marks that link as one to POST. Any link marked data-post is sent as a POST (deletes).
document.addEventListener('click', function (e) {
    var a = e.target.closest('a[data-post]');
    if (!a || e.defaultPrevented) return;
    e.preventDefault();
    var form = document.body.appendChild(document.createElement('form'));
    form.method = 'post';
    form.action = a.href;
    form.submit();
});
document.addEventListener('DOMContentLoaded', function () {
    document.querySelectorAll('table[data-grid]').forEach(function (table) {
        var cols = Array.prototype.slice.call(table.querySelectorAll('thead th'));
        var body = table.tBodies[0] || table.appendChild(document.createElement('tbody'));
        fetch(table.getAttribute('data-grid'), { credentials: 'same-origin' })
            .then(function (r) { return r.json(); })
            .then(function (data) {
                var list = Array.isArray(data) ? data : (data.List || data.Data || []);
                list.forEach(function (item) {
                    var tr = body.insertRow();
                    cols.forEach(function (th) {
                        var td = tr.insertCell(), field = th.getAttribute('data-field'), link = th.getAttribute('data-link');
                        var value = field ? field.split('.').reduce(function (o, k) { return o == null ? null : o[k]; }, item) : null;
                        var date = typeof value === 'string' && /^\/Date\((-?\d+)\)\/$/.exec(value);
                        var text = date ? new Date(+date[1]).toLocaleDateString() : (value == null ? '' : String(value));
                        if (link) {
                            var a = td.appendChild(document.createElement('a'));
                            a.href = link.replace(/\{([\w.]+)\}/g, function (m, k) { return k.split('.').reduce(function (o, p) { return o == null ? '' : o[p]; }, item); });
                            a.textContent = text || th.textContent;
                            if (th.hasAttribute('data-post')) a.setAttribute('data-post', '');
                        } else {
                            td.textContent = text;
                        }
                    });
                });
                if (!list.length) {
                    var cell = body.insertRow().insertCell();
                    cell.colSpan = cols.length;
                    cell.textContent = 'None.';
                }
            });
    });
});
