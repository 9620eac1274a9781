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

// ---- Card processors and bank forms ----------------------------------------------------------
// The processors' forms hand what they post to the card component on the page (setCardComponent)
// through its Save and Close methods; the Finix bank form answers BankSection.FinixBankActions.
let cardComponent = null;
let cardListener = null;
window.setCardComponent = function (component) { cardComponent = component; };

// Addresses of processor scripts and pages, from appsettings.json, else the processor's own.
let appSettings = null;
function appSetting(name, fallback) {
    appSettings = appSettings || fetch("appsettings.json").then(r => r.json()).catch(() => ({}));
    return appSettings.then(settings => settings[name] || fallback);
}

// Passes the messages of the iframe that is (or is inside) the element to the card component:
// "close", or the processor's answer as JSON text.
function listenToFrame(id) {
    window.removeEventListener("message", cardListener);
    cardListener = event => {
        const element = document.getElementById(id);
        const frame = element && (element.tagName === "IFRAME" ? element : element.querySelector("iframe"));
        if (!frame || event.source !== frame.contentWindow || !cardComponent) return;
        if (event.data === "close") cardComponent.invokeMethodAsync("Close");
        else cardComponent.invokeMethodAsync("Save", event.data);
    };
    window.addEventListener("message", cardListener);
}

function openFrame(id, src) {
    const frame = document.createElement("iframe");
    frame.src = src;
    frame.style.cssText = "width: 100%; height: 32rem; border: 0;";
    document.getElementById(id).replaceChildren(frame);
}

window.loadRepayIframeListener = () => listenToFrame("repay-iframe");
window.omniaPayListener = () => listenToFrame("omniapay-iframe");
window.resetVariables = function () {
    window.removeEventListener("message", cardListener);
    cardListener = null;
};

// The Tunl answer (JSON text) names the form's address.
window.setTunlVariables = function (json) {
    openFrame("tunl-iframe-container", JSON.parse(json).IframeUrl);
    listenToFrame("tunl-iframe-container");
};

window.configurePaylianceIframe = function (config) {
    const { sourceUrl, containerId, ...header } = config;
    openFrame(containerId, sourceUrl + "form?" + new URLSearchParams(header));
    listenToFrame(containerId);
};

// PlugNPay's page returns to responseUrl in the top window.
window.loadPlugNPayIframe = async function (token, username, responseUrl) {
    const page = await appSetting("PlugNPayFormUrl", "https://pay1.plugnpay.com/pay/");
    openFrame("plugnpay-iframe-container", page + "?" + new URLSearchParams({ "publisher-name": username, "order-id": token, "success-link": responseUrl }));
};

// Draws the Finix form and its submit button in the element; done gets (error, token).
async function mountFinix(holder, kind, environment, applicationId, done) {
    await loadJs(await appSetting("FinixScriptUrl", "https://js.finix.com/v/1/finix.js"));
    holder.innerHTML = '<div id="finix-form-container"></div><button type="button" id="finix-submit-button" class="btn btn-primary">Save</button><div class="error"></div>';
    const form = Finix[kind]("finix-form-container");
    holder.querySelector("#finix-submit-button").onclick = () => form.submit(environment, applicationId, done);
}

// sandbox is the processor's "Sandbox" setting ({ settingName, value }).
window.setFinixIframe = function (sandbox, applicationId) {
    const holder = document.getElementById("finix-iframe-container");
    mountFinix(holder, "CardTokenForm", String(sandbox.value).toLowerCase() === "true" ? "sandbox" : "live", applicationId, (error, token) => {
        if (error) holder.querySelector(".error").textContent = error._embedded.errors[0].message;
        else cardComponent.invokeMethodAsync("Save", JSON.stringify(token));
    });
};

// Runs after every render of the bank section: the form is drawn once, or again when reset.
window.setFinixBankIframe = function (environment, applicationId, lang, reset) {
    const holder = document.getElementById("omniaPayBankIframeDiv");
    if (!holder || (holder.dataset.finix && !reset)) return;
    holder.dataset.finix = applicationId;
    mountFinix(holder, "BankTokenForm", environment, applicationId, (error, token) =>
        DotNet.invokeMethodAsync("Zenlaria.Lms.App.LoanApplication.UI", "FinixBankActions", JSON.stringify(error || token)));
};
