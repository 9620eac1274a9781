// Browser functions the loan application calls through JS interop.

// Scrolls to the first element that matches the selector, e.g. the first invalid field of a form.
window.scrollToFirstMatch = function (selector) {
    const element = document.querySelector(selector);
    if (element) {
        element.scrollIntoView({ behavior: "smooth", block: "center" });
        if (element.focus) element.focus();
    }
};

// Adds the lender's template scripts (the text of head.js) to the page. Each script element in the
// text is recreated so the browser runs it; plain script text is run as one script.
window.setTemplateScripts = function (text) {
    if (!text) return;
    const holder = document.createElement("div");
    holder.innerHTML = text;
    const scripts = holder.querySelectorAll("script");
    if (scripts.length === 0) {
        const script = document.createElement("script");
        script.id = "template-scripts";
        script.text = text;
        document.head.appendChild(script);
        return;
    }
    scripts.forEach(source => {
        const script = document.createElement("script");
        for (const attribute of source.attributes) script.setAttribute(attribute.name, attribute.value);
        script.text = source.text;
        document.head.appendChild(script);
    });
};

// Tells whether a template script whose id or src holds the name is on the page.
window.checkScriptsEnabled = function (name) {
    const wanted = name.toLowerCase();
    return Array.from(document.scripts).some(script =>
        (script.id || "").toLowerCase().includes(wanted) || (script.src || "").toLowerCase().includes(wanted));
};

// Loads a script by address; resolves once it has loaded.
window.loadJs = function (src) {
    return new Promise((resolve, reject) => {
        const existing = Array.from(document.scripts).find(script => script.src === src);
        if (existing) { resolve(); return; }
        const script = document.createElement("script");
        script.src = src;
        script.onload = () => resolve();
        script.onerror = () => reject(new Error("Could not load " + src));
        document.head.appendChild(script);
    });
};

// Opens a PDF given as bytes in a new tab.
window.openFileFromByteArrayInNewTab = function (bytes) {
    const blob = new Blob([bytes], { type: "application/pdf" });
    window.open(URL.createObjectURL(blob), "_blank");
};

// Masks an input with a pattern: 0 takes a digit, * takes any character, anything else is a
// literal shown as typed. The unmasked value (the characters typed into the slots) goes back to
// .NET through OnValueChanged.
window.createPatternMask = function (elementId, dotNetRef, pattern) {
    const input = document.getElementById(elementId);
    const isSlot = c => c === "0" || c === "*";
    const fits = (slot, c) => slot === "*" || /\d/.test(c);
    const slots = pattern.split("").filter(isSlot);
    const literals = pattern.split("").filter(c => !isSlot(c));
    const unmask = text => {
        let raw = "";
        for (const c of text) {
            if (raw.length < slots.length && !literals.includes(c) && fits(slots[raw.length], c)) raw += c;
        }
        return raw;
    };
    const format = raw => {
        let text = "";
        let r = 0;
        for (let p = 0; p < pattern.length && r < raw.length; p++) {
            if (isSlot(pattern[p])) {
                while (r < raw.length && !fits(pattern[p], raw[r])) r++;
                if (r < raw.length) text += raw[r++];
            } else {
                text += pattern[p];
            }
        }
        return text;
    };
    const onInput = () => {
        const raw = unmask(input.value);
        input.value = format(raw);
        dotNetRef.invokeMethodAsync("OnValueChanged", raw);
    };
    input.addEventListener("input", onInput);
    return {
        setValue: value => { input.value = format(unmask(value || "")); },
        getValue: () => unmask(input.value),
        dispose: () => input.removeEventListener("input", onInput)
    };
};
