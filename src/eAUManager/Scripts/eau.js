// The eAU Manager's pages: plain tables over the controllers' load endpoints (the DevExtreme load options
// skip, take, sort, filter and requireTotalCount as query parameters), and the JSON calls of the forms.
var eau = (function () {
    "use strict";

    // Every call is marked as AJAX, so the authorize filter answers 401 and errors come from Home/ErrorAjax.
    function call(method, url, data) {
        var init = { method: method, credentials: "same-origin", headers: { "X-Requested-With": "XMLHttpRequest" } };
        if (data) {
            init.body = data instanceof URLSearchParams ? data : new URLSearchParams(data);
        }
        return fetch(url, init).then(function (response) {
            if (response.status === 401) {
                window.location = appPath("Home/Unauthorized");
                throw new Error("Nicht angemeldet.");
            }
            return response.text().then(function (text) {
                var value = text ? JSON.parse(text) : null;
                if (!response.ok) {
                    throw new Error(typeof value === "string" ? value : response.status + " " + response.statusText);
                }
                return value;
            });
        });
    }

    function appPath(path) {
        return (document.body.getAttribute("data-app") || "/") + path;
    }

    function get(url, query) {
        var q = query ? new URLSearchParams(query).toString() : "";
        return call("GET", q ? url + (url.indexOf("?") < 0 ? "?" : "&") + q : url);
    }

    function post(url, data) {
        return call("POST", url, data);
    }

    // Newtonsoft's dates ("2024-09-09T13:05:00" or with an offset) as dd.MM.yyyy [HH:mm:ss].
    function format(value, type) {
        if (value === null || value === undefined) return "";
        if (type === "date" || type === "datetime") {
            var m = /^(\d{4})-(\d{2})-(\d{2})T(\d{2}):(\d{2}):(\d{2})/.exec(value);
            if (!m) return String(value);
            var text = m[3] + "." + m[2] + "." + m[1];
            return type === "datetime" ? text + " " + m[4] + ":" + m[5] + ":" + m[6] : text;
        }
        if (type === "bool") return value ? "ja" : "nein";
        return String(value);
    }

    function element(tag, text, attributes) {
        var e = document.createElement(tag);
        if (text !== undefined && text !== null) e.textContent = text;
        for (var name in attributes || {}) e.setAttribute(name, attributes[name]);
        return e;
    }

    // The filter of one column's input in DevExtreme's array form, or null when empty.
    function criterion(column, text) {
        if (!text) return null;
        switch (column.type) {
            case "number":
                return isNaN(Number(text)) ? null : [column.field, "=", Number(text)];
            case "date":
            case "datetime":
                var next = new Date(text + "T00:00:00Z");
                next.setUTCDate(next.getUTCDate() + 1);
                return [[column.field, ">=", text], "and", [column.field, "<", next.toISOString().substring(0, 10)]];
            case "bool":
                return [column.field, "=", text === "true"];
            default:
                return [column.field, "contains", text];
        }
    }

    // A table over a load endpoint: click a heading to sort, type into the filter row, page with the buttons.
    // options: url, columns [{ field, caption, type: string|number|date|datetime|bool }], pageSize,
    // rowClick(row), actions(row) -> elements for a last cell.
    function grid(container, options) {
        var state = { skip: 0, take: options.pageSize || 20, sort: options.sort || [], filters: {} };
        var table = element("table", null, { "class": "grid" });
        var head = element("thead");
        var captions = element("tr");
        var filterRow = element("tr", null, { "class": "filter" });
        var body = element("tbody");
        var pager = element("div", null, { "class": "pager" });
        var message = element("div", null, { "class": "message" });

        options.columns.forEach(function (column) {
            var th = element("th", column.caption || column.field);
            th.addEventListener("click", function () {
                var current = state.sort.length && state.sort[0].selector === column.field ? state.sort[0] : null;
                state.sort = [{ selector: column.field, desc: current ? !current.desc : false }];
                load();
            });
            captions.appendChild(th);
            var cell = element("td");
            var input = column.type === "bool" ? element("select") : element("input", null, { type: column.type === "date" || column.type === "datetime" ? "date" : "text" });
            if (column.type === "bool") {
                [["", ""], ["true", "ja"], ["false", "nein"]].forEach(function (o) { input.appendChild(element("option", o[1], { value: o[0] })); });
            }
            input.addEventListener("change", function () {
                state.filters[column.field] = criterion(column, input.value);
                state.skip = 0;
                load();
            });
            cell.appendChild(input);
            filterRow.appendChild(cell);
        });
        if (options.actions) {
            captions.appendChild(element("th"));
            filterRow.appendChild(element("td"));
        }
        head.appendChild(captions);
        head.appendChild(filterRow);
        table.appendChild(head);
        table.appendChild(body);
        container.appendChild(table);
        container.appendChild(pager);
        container.appendChild(message);

        function filter() {
            var parts = [];
            Object.keys(state.filters).forEach(function (field) {
                if (state.filters[field]) {
                    if (parts.length) parts.push("and");
                    parts.push(state.filters[field]);
                }
            });
            return parts.length ? JSON.stringify(parts.length === 1 ? parts[0] : parts) : null;
        }

        function load() {
            var query = { skip: state.skip, take: state.take, requireTotalCount: true };
            if (state.sort.length) query.sort = JSON.stringify(state.sort);
            var f = filter();
            if (f) query.filter = f;
            message.textContent = "";
            return get(options.url, query).then(function (result) {
                body.innerHTML = "";
                result.data.forEach(function (row) {
                    var tr = element("tr");
                    options.columns.forEach(function (column) {
                        tr.appendChild(element("td", format(row[column.field], column.type)));
                    });
                    if (options.actions) {
                        var td = element("td");
                        options.actions(row).forEach(function (a) { td.appendChild(a); });
                        tr.appendChild(td);
                    }
                    if (options.rowClick) {
                        tr.classList.add("clickable");
                        tr.addEventListener("click", function () { options.rowClick(row); });
                    }
                    body.appendChild(tr);
                });
                renderPager(result.totalCount);
            }).catch(function (e) { message.textContent = e.message; });
        }

        function renderPager(total) {
            pager.innerHTML = "";
            var pages = Math.max(1, Math.ceil(total / state.take));
            var page = Math.floor(state.skip / state.take) + 1;
            var previous = element("button", "<", { type: "button" });
            previous.disabled = page <= 1;
            previous.addEventListener("click", function () { state.skip -= state.take; load(); });
            var next = element("button", ">", { type: "button" });
            next.disabled = page >= pages;
            next.addEventListener("click", function () { state.skip += state.take; load(); });
            pager.appendChild(previous);
            pager.appendChild(element("span", "Seite " + page + " von " + pages + " (" + total + " Einträge)"));
            pager.appendChild(next);
        }

        load();
        return { reload: load };
    }

    // All fields of one row, as a list of names and values.
    function details(container, row, types) {
        container.innerHTML = "";
        var dl = element("dl", null, { "class": "details" });
        Object.keys(row).forEach(function (name) {
            dl.appendChild(element("dt", name));
            dl.appendChild(element("dd", format(row[name], (types || {})[name] || (/^\d{4}-\d{2}-\d{2}T/.test(row[name]) ? "datetime" : "string"))));
        });
        container.appendChild(dl);
    }

    // Puts an object's values into the form's fields of the same names (dates as yyyy-MM-dd).
    function fill(form, values) {
        Array.prototype.forEach.call(form.elements, function (field) {
            if (!field.name || !(field.name in values)) return;
            var value = values[field.name];
            if (value === null || value === undefined) value = "";
            if (field.type === "date") value = String(value).substring(0, 10);
            if (field.type === "checkbox") field.checked = !!value;
            else field.value = value;
        });
    }

    function show(target, text, failed) {
        target.textContent = text;
        target.className = failed ? "message failed" : "message";
    }

    return { get: get, post: post, grid: grid, details: details, fill: fill, format: format, show: show, element: element };
})();
